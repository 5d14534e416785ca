/*
 * Traces water paths across a square grid of puzzle blocks and checks whether the puzzle is
 * solved. The constructor sorts the blocks' PlumberGameItem components into road items, heads
 * (RoadsId 1) and tails (RoadsId 2). makeAllRoadChangeColor clears outlet colors, walks one path
 * per head through FindPath, which marks outlets occupied and colored and records each route in
 * AllPathInGame, then reports colors through the callback. CheckPlumberGameWin compares each road
 * item's rotation with the stored solution data, then checks that the block feeding each tail
 * carries the tail's color.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace PlumberGame
{
	public class PlumberPuzzleKiller
	{
		/// <summary>
		/// Paths found by FindPath; one head can own several entries sharing its pathID when branch
		/// blocks make the walk restart.
		/// </summary>
		public List<PlumberGamePath> AllPathInGame = new List<PlumberGamePath> (); //儲存GameMapItem後的變數
		/// <summary>
		/// Every grid cell in row-major order, including cells without a PlumberGameItem; its count
		/// sets the grid side length.
		/// </summary>
		List<GameObject> allitem = new List<GameObject> (); //儲存GameMapItem前的變數

		List<PlumberGameItem> RoadItems = new List<PlumberGameItem> ();

		public List<GameObject> RoadsHead = new List<GameObject> ();
		List<GameObject> RoadsTail = new List<GameObject> ();

		public PlumberPuzzleKiller (List<GameObject> allitems)
		{
			allitem = allitems;
			foreach (var item in allitem) {
				if (item.GetComponent<PlumberGameItem> () != null)
					RoadItems.Add (item.GetComponent<PlumberGameItem> ());
			}

	
			foreach (var item in RoadItems) {
				if (item.Road.RoadsId == 1) {
					RoadsHead.Add (item.gameObject);
				}
				if (item.Road.RoadsId == 2) {
					RoadsTail.Add (item.gameObject);
				}
			}

		}

		/// <summary>
		/// Returns the grid index of the neighbour an outlet faces, or -1 at the board edge: 0 is
		/// one row down (+side), 1 left (-1), 2 one row up (-side), 3 right (+1). With 9 cells the
		/// side is 3, so index 4 through outlet 0 gives 7, while index 7 through outlet 0 gives -1
		/// because 7 is not below 6.
		/// </summary>
		private int GetNextBlockByOutlet (int index, int OutletNum)
		{
			int SizeOfSquare = allitem.Count;
			int SquareLevel = (int)Mathf.Sqrt (SizeOfSquare);

			if (OutletNum == 0 && index < SquareLevel * (SquareLevel - 1)) {
				return index + SquareLevel;
			} else if (OutletNum == 1 && index % SquareLevel > 0) {
				return index - 1;
			} else if (OutletNum == 2 && index > SquareLevel - 1) {
				return index - SquareLevel;
			} else if (OutletNum == 3 && index % SquareLevel < SquareLevel - 1) {
				return index + 1;
			} else {
				return -1;
			}

		}

		/// <summary>
		/// Clears the occupied flags on every outlet pair of branch blocks (RoadsId 4), so each
		/// FindPath call starts with all branch routes open.
		/// </summary>
		void ResetItem4 ()
		{
			for (int i = 0; i < RoadItems.Count; i++) {
				if (RoadItems [i].Road.RoadsId == 4) {

					for (int j = 0; j < RoadItems [i].OutLetPairs.Count; j++) {
						RoadItems [i].OutLetPairs [j].accupy = false;
					}
				}
			}
		}


		/// <summary>
		/// Walks from a head through connected neighbours, adding each entered block to the current
		/// path and painting the used outlet pair with the head's color. At a branch block it takes
		/// the first free pair facing the flow; when a walk dead-ends while a branch still has a
		/// free connected pair, it restarts from the head with a new path of the same index. It
		/// stops at a tail, an empty cell, the board edge, another head, or a block already on the
		/// path unless that block is RoadsId 6 or 7.
		/// </summary>
		void FindPath (GameObject startBlock, int startOutlet, int index)
		{
			PlumberGamePath path = new PlumberGamePath (index);
			AllPathInGame.Add (path);
			PlumberGameItem currItem = startBlock.GetComponent<PlumberGameItem> ();
			int indexOfNextItem = GetNextBlockByOutlet (currItem.index, startOutlet);
			int outlet = startOutlet;

			bool foundable = true;
			bool item4Backupback = false;
			Stack<Outlet> item4Stack = new Stack<Outlet> ();
			List<Outlet> outlet4Conect = new List<Outlet> ();
			ResetItem4 ();
			int branchIndex = -1;
			int branchOutlet = -1;
			int color= currItem.Road.color;
			while (indexOfNextItem >= 0) {
				
				PlumberGameItem item = allitem [indexOfNextItem].GetComponent<PlumberGameItem> ();
				bool isBranch = false;
				item4Backupback = false;
				GameObject nextBlock = null;
				if (item == null) {
					if (branchIndex >= 0 && foundable) {
						indexOfNextItem = GetNextBlockByOutlet (currItem.index, startOutlet);
						outlet = startOutlet;
						path = new PlumberGamePath (index);
						AllPathInGame.Add (path);
						item4Stack.Pop ().accupy = true;
						item4Stack = new Stack<Outlet> ();
						outlet4Conect = new List<Outlet> ();


					} else
						return;
					continue;
				
				}

				if (item.Road.RoadsId == 4) {
					branchIndex = indexOfNextItem;
					branchOutlet = outlet;
					isBranch = true;

				}


				foreach (var ol in item.OutLetPairs) {
					// Picks the pair containing the side that faces back toward the previous
					// block, found through GetJointOutlet.
					if (ol.IsOneOfOutlet (PlumberGameItem.GetJointOutlet (outlet))) {

										
						bool noemptyline = true;
										
						if (isBranch) {


							foreach (var ol4 in item.OutLetPairs) {
								if (ol4.IsOneOfOutlet (PlumberGameItem.GetJointOutlet (outlet))) {
											
									if (!outlet4Conect.Contains (ol4))
										outlet4Conect.Add (ol4);
					
									if (!ol4.accupy) {
										noemptyline = false;

									}


								}
							
							}
											
							// Every pair of this branch facing the flow is already used, so the
							// current path is dropped and the last stacked branch pair is marked
							// occupied before this walk ends.
							if (noemptyline) {
								AllPathInGame.Remove (path);
								if (item4Stack.Count > 0) {
									item4Stack.Pop ().accupy = true;
									item4Backupback = true;
								}
								break;
							}
						}
						if (isBranch && ol.accupy) {
							continue;
						}
						
						// Reaching another head: the unfinished last path is removed, and if the
						// colors differ, earlier paths of this head are uncolored and removed too
						// before returning.
						if (item.Road.RoadsId == 1) {
							int pathIndex = 0;
							int pathCount = AllPathInGame.Count;
							if (item.Road.color != currItem.Road.color) {
								ResetColor (path.path);
							}
							AllPathInGame.Remove (AllPathInGame [pathCount - 1]);
							for (int i = 0; i < pathCount - 1; i++) {
								if (AllPathInGame [pathIndex].pathID == index && item.Road.color != currItem.Road.color) {
									ResetColor (AllPathInGame [pathIndex].path);
									AllPathInGame.Remove (AllPathInGame [pathIndex]);
								} else {
									pathIndex++;
								}
							}
							if (item.Road.color != currItem.Road.color) {
								return;
							}
							nextBlock = null;
							continue;
						}
						ol.accupy = true;
						ol.Color = color;
						if (isBranch) {
							item4Stack.Push (ol);
							// Branch pairs stay free here; the stack marks them occupied only when
							// popped at a dead end or backtrack.
							ol.accupy = false;
						}
						if (path.path.Contains (allitem [indexOfNextItem]) && item.Road.RoadsId != 6 && item.Road.RoadsId != 7) {
							nextBlock = null;
							return;
						}
						path.path.Add (allitem [indexOfNextItem]);
						item.GetOutletPair (PlumberGameItem.GetJointOutlet (outlet), path.Outletpath, ol.oppositeOutlet (PlumberGameItem.GetJointOutlet (outlet)));
						if (item.Road.RoadsId == 2) {
							nextBlock = null;
							break;
						} else
							nextBlock = item.gameObject;
						outlet = ol.oppositeOutlet (PlumberGameItem.GetJointOutlet (outlet));
						break;
					}

				}
				if (nextBlock == null) {
					indexOfNextItem = -1;
				} else {
					indexOfNextItem = GetNextBlockByOutlet (nextBlock.GetComponent<PlumberGameItem> ().index, outlet);
				}

				if (indexOfNextItem == -1 && branchIndex >= 0) {
					foundable = false;
					if (item4Stack.Count > 0 && !item4Backupback){
						item4Stack.Pop ().accupy = true;
					}
					foreach (var ol in outlet4Conect) {
						if (!ol.accupy)
							foundable = true;
					}


				}



				if (branchIndex >= 0 && foundable && indexOfNextItem == -1) {
					indexOfNextItem = GetNextBlockByOutlet (currItem.index, startOutlet);
					outlet = startOutlet;
					path = new PlumberGamePath (index);
					AllPathInGame.Add (path);
					item4Stack = new Stack<Outlet> ();
					outlet4Conect = new List<Outlet> ();
				}


			}

		}

		void ResetColor (List<GameObject> path)
		{
			for (int i = 0; i < path.Count; i++) {
				path [i].GetComponent <PlumberGameItem> ().ResetOutletColor ();
			}
		}

		/// <summary>
		/// ChangeColor first gets 0 for every road except heads and tails, then the owning head's
		/// color for each non-tail block on a found path.
		/// </summary>
		public void makeAllRoadChangeColor (Action<GameObject,int> ChangeColor)
		{
			for (int i = 0; i < RoadItems.Count; i++) {
				RoadItems [i].ResetOutletColor ();
			}

			AllPathInGame = new List<PlumberGamePath> ();
			for (int i = 0; i < RoadsHead.Count; i++) {
				FindPath (RoadsHead [i], RoadsHead[i].GetComponent<PlumberGameItem>().Road.Rotate, i);

			}

			foreach (var item in RoadItems) {
				
				if (item.Road.RoadsId != 1 && item.Road.RoadsId != 2) {
					ChangeColor (item.gameObject,0);
				}
			}


			for (int i = 0; i < AllPathInGame.Count; i++) {
				for (int j = 0; j < AllPathInGame [i].path.Count; j++) {
					if (AllPathInGame [i].path [j].GetComponent<PlumberGameItem> ().Road.RoadsId != 2) {
						ChangeColor (AllPathInGame [i].path [j], RoadsHead [AllPathInGame [i].pathID].GetComponent<PlumberGameItem> ().Road.color);
					}
				}
			}
			
		}


		bool checkTailColor ()
		{
			//link Tail to end Outlet
			foreach (var item in RoadsTail) {
				PlumberGameItem tail = item.GetComponent<PlumberGameItem> ();
				int indexOfBlockTail = GetNextBlockByOutlet (tail.index, tail.OutLetPairs [0].a);
				PlumberGameItem itemOne = allitem [indexOfBlockTail].GetComponent<PlumberGameItem> ();
				foreach (var ol in itemOne.OutLetPairs) {
					if (ol.IsOneOfOutlet (PlumberGameItem.GetJointOutlet (tail.OutLetPairs [0].a))) {
						if (ol.Color != tail.Road.color) {
							if (ol.Color == 0) {
								if (itemOne.Road.RoadsId != 4)
									return false;
							} else {
								return false;
							}
						} 
						
					
					}
				
				}
			}

			return true;
		}

		/// <summary>
		/// Solution entries with RoadsId 0 are skipped as empty cells; the rest are matched in
		/// order against RoadItems, so both must list road blocks in the same grid order.
		/// </summary>
		public bool CheckPlumberGameWin ()
		{
			List<ItemCongfig> allSuccessData = Singleton<PlumbergameDataManager>.Instance.successdatas;

		

			int Roadsindex = 0;
			for (int i = 0; i < allSuccessData.Count; i++) {
				if (allSuccessData [i].RoadsId != 0) {
			 
					if (RoadItems [Roadsindex].checkRightRotation (allSuccessData [i].Rotate)) {
						Roadsindex++;
					} else {
						 
						return false;
					}
				} 
			}

			if (checkTailColor ()) {
				return true;
			} else {
				return false;
			}
		}
	}

}
