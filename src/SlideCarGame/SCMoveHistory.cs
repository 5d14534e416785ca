/*
 * Keeps two stacks of slide moves, one for undo and one for redo, as lists whose last entry is the
 * top. Each push enables the matching button on the SCGamingView. Each clear, and each pop that
 * leaves a stack empty, disables that button. The view is found by the name SlideCarGamingView, so
 * that object must exist and be active when these run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SlideCarGame
{
	/// <summary>
	/// One recorded move: which cube, along which axis, and by how much.
	/// </summary>
	public class SCMoveActionModel
	{
		public int CubeID;
		public CubeMoveAxis MoveAxis;
		public int MoveValue;
		
		public SCMoveActionModel(int cubeID, CubeMoveAxis moveAxis, int moveValue)
		{
			this.CubeID = cubeID;
			this.MoveAxis = moveAxis;
			this.MoveValue = moveValue;
			return;
		}
	}
	
	public class SCMoveHistory
	{
		#region Attributes

		private List<SCMoveActionModel> m_RedoSteps = new List<SCMoveActionModel>();
		private List<SCMoveActionModel> m_UndoSteps = new List<SCMoveActionModel>();

		#endregion
		
		#region Interface
		
		// redo
		public void AddRedoStep(int cubeID, CubeMoveAxis moveAxis, int moveValue)
		{
			SCMoveActionModel moveAction = new SCMoveActionModel(cubeID, moveAxis, moveValue);
			this.m_RedoSteps.Add(moveAction);
			
			GameObject.Find("SlideCarGamingView").GetComponent<SCGamingView>().ActivateRedoButton(true);
			return;
		}

		public void RemoveLatestRedoStep()
		{
			// Popping an empty stack does nothing to the list but still disables the redo button.
			if (this.m_RedoSteps.Count > 0)
			{
				this.m_RedoSteps.RemoveAt(this.m_RedoSteps.Count - 1);
			}
			if(this.m_RedoSteps.Count == 0)
			{
				GameObject.Find("SlideCarGamingView").GetComponent<SCGamingView>().ActivateRedoButton(false);
			}
			return;
		}

		/// <summary>
		/// Peeks without removing and returns null when empty; pair it with RemoveLatestRedoStep to
		/// pop.
		/// </summary>
		public SCMoveActionModel GetLatestRedoStep()
		{
			SCMoveActionModel latestAction = null;
			if (this.m_RedoSteps.Count > 0)
			{
				latestAction = this.m_RedoSteps[this.m_RedoSteps.Count - 1];
			}
			return latestAction;
		}

		public void ClearRedoHistory()
		{
			if (this.m_RedoSteps != null)
			{
				this.m_RedoSteps.Clear();
				GameObject.Find("SlideCarGamingView").GetComponent<SCGamingView>().ActivateRedoButton(false);
			}
			return;
		}

		// undo
		public void AddUndoStep(int cubeID, CubeMoveAxis moveAxis, int moveValue)
		{
			SCMoveActionModel moveAction = new SCMoveActionModel(cubeID, moveAxis, moveValue);
			this.m_UndoSteps.Add(moveAction);
			
			GameObject.Find("SlideCarGamingView").GetComponent<SCGamingView>().ActivateUndoButton(true);
			return;
		}

		public void RemoveLatestUndoStep()
		{
			if (this.m_UndoSteps.Count > 0)
			{
				this.m_UndoSteps.RemoveAt(this.m_UndoSteps.Count - 1);
			}
			if(this.m_UndoSteps.Count == 0)
			{
				GameObject.Find("SlideCarGamingView").GetComponent<SCGamingView>().ActivateUndoButton(false);
			}
			return;
		}

		/// <summary>
		/// Same peek as GetLatestRedoStep: null when empty, and the entry stays until
		/// RemoveLatestUndoStep.
		/// </summary>
		public SCMoveActionModel GetLatestUndoStep()
		{
			SCMoveActionModel latestAction = null;
			if (this.m_UndoSteps.Count > 0)
			{
				latestAction = this.m_UndoSteps[this.m_UndoSteps.Count - 1];
			}
			return latestAction;
		}

		public void ClearUndoHistory()
		{
			if (this.m_UndoSteps != null)
			{
				this.m_UndoSteps.Clear();
				// Disables the undo button even if the stack was already empty.
				GameObject.Find("SlideCarGamingView").GetComponent<SCGamingView>().ActivateUndoButton(false);
			}
			return;
		}

		#endregion
	}
}
