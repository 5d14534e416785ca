/*
 * Runs a scripted guide level: Awake lays out a fixed 3x4 board, spawns a guide finger and plays a
 * pop-in animation. The guide steps through cube 3, then cube 4, then -1 for done. Only the
 * current guide cube can be dragged, and a coroutine loops the finger over its move.
 * CompleteGuideOneStep advances the step once the cube reaches its target cell. Cube models and
 * board geometry come from the SCGamingManager singleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SlideCarGame
{
	public class SCGuidingView : MonoBehaviour
	{
		#region Attributes

		[SerializeField]
		private Image		m_Cover;

		[SerializeField]
		private GameObject	mNoTouch;

		[SerializeField]
		private GameObject	mGameArea;

		private GameObject	fingerObject;
		/// <summary>
		/// Guide step: 3, then 4, then -1 when done; ShowGuideAnimation does nothing at -1.
		/// </summary>
		private int			currentGuideCubeID;

		#endregion

		#region Interface

		private void Awake()
		{
			InitGame();
		}

		public void InitGame()
		{
			currentGuideCubeID = 3;

			// Twelve entries, one per cell of the 3 × 4 board.
			List<int> layoutList = new List<int>() { 12, 4, 22, 11, 9, 14, 0, 13, 22, 22, 5, 22 };
			List<int> succPathList = new List<int>() { 1, 0, 3, 6, 7, 10 };
			int xSize = 3;
			int ySize = 4;

			// This comes before the finger and the animations, which read cube models from
			// SCGamingManager.
			mGameArea.GetComponent<SCGameAreaLayout>().InitWithLayoutData(layoutList, xSize, ySize, succPathList);

			// Finger related
			GameObject fingerRes = Resources.Load("Prefabs/View/SlideCarGuideFinger") as GameObject;
			fingerObject = Instantiate(fingerRes, mGameArea.transform);
			fingerObject.name = "GuideFinger";
			// Pivot (0,1) makes localPosition the finger's top-left corner.
			fingerObject.GetComponent<RectTransform>().pivot = new Vector2(0, 1);

			// Show new level start guide
			this.ShowGuideAnimation();

			// play prefab appear animation.
			this.GamingViewAppearAnimation();

            return;
		}
		
		private void Start()
		{
			return;
		}

		public void GamingViewAppearAnimation()
		{
			this.ActivateNoTouch(false);
			StartCoroutine(ShowAppearAnimation());
		}

		IEnumerator ShowAppearAnimation()
		{
			// Zero-duration tweens snap the car to 0.8 and the movable cubes to 0 before the
			// pop-in sequences are built.
			Singleton<SCGamingManager>.Instance.TargetCar.transform.DOScale(0.8f, 0f);
			for (int i = 0; i < Singleton<SCGamingManager>.Instance.GameModel.Cubes.Count; i++)
			{
				SCCubeModel item = Singleton<SCGamingManager>.Instance.GameModel.Cubes[i];
				if (item.Movable)
				{
					item.cubeTransform.DOScale(0, 0f);
				}
			}
			yield return null;
		
			Sequence gameAreaSeq = DOTween.Sequence();
			gameAreaSeq.Append(Singleton<SCGamingManager>.Instance.TargetCar.transform.DOScale(1.1f, 0.08f)).Append(Singleton<SCGamingManager>.Instance.TargetCar.transform.DOScale(1f, 0.02f));
			Sequence cubeSeq = DOTween.Sequence();
			float cubeAppearanceDelay = 0f;
			int delayFactor = 0;
			for (int i = 0; i < Singleton<SCGamingManager>.Instance.GameModel.Cubes.Count; i++)
			{
				SCCubeModel item = Singleton<SCGamingManager>.Instance.GameModel.Cubes[i];
				if (item.Movable)
				{
					// Delay is 0.05 s per step of x + y, so a cube at (2,3) pops at 0.25 s, giving
					// a diagonal wave from cell (0,0).
					delayFactor = item.xIndex + item.yIndex;
					cubeAppearanceDelay = (delayFactor * 0.05f);
					// Append adds each settle back to 1 at the end of cubeSeq, not right after its
					// own pop.
					cubeSeq.Insert(cubeAppearanceDelay, item.cubeTransform.DOScale(1.08f, 0.06f)).Append(item.cubeTransform.DOScale(1f, 0.02f));
				}
			}
			gameAreaSeq.Insert(0f, cubeSeq);
		}
		
		public void ActivateNoTouch(bool activated = false)
		{
			mNoTouch.SetActive(activated);
			return;
		}

		public void SkipSuccessAnimation()
		{
			Singleton<SCGamingManager>.Instance.SkipSuccessAnimation();
			return;
		}
		
		private void ShowGuideAnimation()
		{
			if (currentGuideCubeID == -1)
				return;
			fingerObject.transform.localScale = new Vector3(1f, 1f, 1f);
			// Set those cubes available to move
			for (int i = 0; i < Singleton<SCGamingManager>.Instance.GameModel.Cubes.Count; i++)
			{
				SCCubeModel item = Singleton<SCGamingManager>.Instance.GameModel.Cubes[i];
				bool cubeActivated = false;
				if (item.CubeID == currentGuideCubeID)
				{
					cubeActivated = true;
				}
				// Only movable cubes have SCCubeOnFingerDrag toggled; all but the guide cube are
				// locked, so only the shown move is possible.
				if (item.Movable)
				{
					item.cubeTransform.GetComponent<SCCubeOnFingerDrag>().enabled = cubeActivated;
				}
			}
			
			StartCoroutine(MoveGuideFinger());
		}

		public void ShowGuideAnimationAgain()
		{
			StartCoroutine(DelayShowGuideAnimation());
		}

		IEnumerator DelayShowGuideAnimation()
		{
			yield return null;
			// Kills the finger's move tween without completing it, so it cannot keep moving the
			// finger after the restart.
			fingerObject.transform.DOKill(false);
			ShowGuideAnimation();
		}
		
		public void HideGuideAnimation()
		{
			fingerObject.transform.localScale = Vector3.zero;
			Animator animator = fingerObject.transform.Find("Image").GetComponent<Animator>();
			if(animator)
			{
				animator.enabled = false;
			}
			// Stops every coroutine on this view, including the MoveGuideFinger loop; tweens
			// already running are left alone.
			StopAllCoroutines();
		}

		public void CompleteGuideOneStep()
		{
			// Cube 3 at (0,2) hands over to cube 4, and cube 4 at (0,1) ends the guide with -1;
			// any other position changes nothing.
			SCCubeModel cubeModel = Singleton<SCGamingManager>.Instance.GetCubeModelByCubeID(currentGuideCubeID);
			if (currentGuideCubeID == 3)
			{
				if (cubeModel.xIndex == 0 && cubeModel.yIndex == 2)
				{
					currentGuideCubeID = 4;
				}
			}
			else if (currentGuideCubeID == 4)
			{
				if (cubeModel.xIndex == 0 && cubeModel.yIndex == 1)
				{
					currentGuideCubeID = -1;
				}
			}
		}
		
		IEnumerator MoveGuideFinger()
		{
			// The model is fetched once, so both loops read this cube's indices; each loop runs
			// until currentGuideCubeID changes.
			SCCubeModel cubeModel = Singleton<SCGamingManager>.Instance.GetCubeModelByCubeID(currentGuideCubeID);
			int fromX = 0;
			int fromY = 0;
			int toX = 0;
			int toY = 0;
			float startX = Singleton<SCGamingManager>.Instance.GameAreaOriginPos.x;
			float startY = Singleton<SCGamingManager>.Instance.GameAreaOriginPos.y;
			float cubeRealWidth = Singleton<SCGamingManager>.Instance.CubeWidth;
			Animator animator = fingerObject.transform.Find("Image").GetComponent<Animator>();
		
			while (currentGuideCubeID == 3)
			{
				// open animator
				if(animator)
				{
					animator.enabled = true;
					animator.Play("LetMeOutGuideFingerAnimation", 0, 0f);
				}
				fromY = cubeModel.yIndex;
				toY = cubeModel.yIndex + 1;
				// The start is the cell plus a quarter cell, with y growing downward: origin
				// (0,0), width 100 and cube (1,1) give (125,-125), and the tween then slides to y
				// = -225.
				fingerObject.transform.localPosition = new Vector3(startX + cubeRealWidth * (cubeModel.xIndex + 0.25f), startY - cubeRealWidth * (cubeModel.yIndex + 0.25f));
				yield return new WaitForSeconds(1f);
				
				// close animator
				if(animator)
					animator.enabled = false;
				
				float endYValue = startY - cubeRealWidth * (toY + 0.25f);
				fingerObject.transform.DOLocalMoveY(endYValue, 1f);
				yield return new WaitForSeconds(1f);
				
				if(animator)
					animator.enabled = true;
			}

			while (currentGuideCubeID == 4)
			{
				// open animator
				if(animator)
				{
					animator.enabled = true;
					animator.Play("LetMeOutGuideFingerAnimation", 0, 0f);
				}
				fromX = cubeModel.xIndex;
				// Cube 4's hint slides one cell left: from x = 1 the finger ends at startX + 0.25
				// × width.
				toX = cubeModel.xIndex - 1;
				fingerObject.transform.localPosition = new Vector3(startX + cubeRealWidth * (cubeModel.xIndex + 0.25f), startY - cubeRealWidth * (cubeModel.yIndex + 0.25f));
				yield return new WaitForSeconds(1f);
				
				// close animator
				if(animator)
					animator.enabled = false;
				
				float endXValue = startX + cubeRealWidth * (toX + 0.25f);
				fingerObject.transform.DOLocalMoveX(endXValue, 1f);
				yield return new WaitForSeconds(1f);
				
				if(animator)
					animator.enabled = true;
			}
		}
		
		#endregion
	}
}
