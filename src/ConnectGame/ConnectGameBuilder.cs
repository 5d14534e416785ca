/*
 * Builds and runs one grid of a connect-the-endpoints puzzle. It spawns one cell per index, marks
 * each colour's two endpoints, places a car on the first endpoint, and then keeps an ordered list
 * of cells per colour as cells are added. Cells are numbered row-major from the top left, with
 * widthNum cells per row, and every other method reads the shared dictionaries of cells by index
 * and roads by colour. DrawRoad restyles all roads after SetBlockCoordinate recomputes each cell's
 * neighbours from those lists. CheckedWin then either flashes the unfilled cells or drives each
 * car along its solution path. When the cars finish, GamePassAction opens the clearance view for
 * the guide, daily or regular mode, and its continuation callbacks clear the scene and move to the
 * next level.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ConnectGame
{
    /// <summary>
    /// Works on plain fields rather than as a component. One of gamingView or GuideView must be
    /// assigned, and a null gamingView selects the guide layout everywhere it is checked.
    /// </summary>
    public class ConnectGameBuilder
    {
        /// <summary>
        /// Set when unfilled cells start flashing after a failed win check, so StopBlockFlash only
        /// does work while a flash is running.
        /// </summary>
        private bool isPlayingFlash = false;

        /// <summary>
        /// Marks a missing neighbour in a BlockCoordinate, at the first and last cell of a road;
        /// (-1,-1) can't clash with a real (row, column) pair.
        /// </summary>
        public static Vector2 nullPos = new Vector2(-1, -1);
        /// <summary>
        /// ColorIndex of a cell that no colour owns. Colour indexes start at 0 and follow edgeList
        /// order, so 999 lies outside them for any puzzle with fewer colours.
        /// </summary>
        public static int nullColor = 999;

        /// <summary>
        /// Only one of these two views is set for a build. A null gamingView means the guide view
        /// supplies the play area, the car layer and the clearance flow.
        /// </summary>
        public ConnectGamingView gamingView;
        public ConnectGameGuideView GuideView;
        /// <summary>
        /// Key into ColorRoadsDic of the road being extended. CreateRoads sets it; AddBlockToRoads,
        /// IsNearBlock(int), CheckCurColorRoadsSuccess and CheckIsGuideRoads read it.
        /// </summary>
        public Int32 curDrawIndex;
        public bool isDrawing;
        /// <summary>
        /// Size of one cell: the play area's sizeDelta divided by widthNum on both axes, so a 600
        /// by 600 area with widthNum 6 gives 100 by 100 cells.
        /// </summary>
        public Vector3 BlockSize;
        /// <summary>
        /// Anchored position where the car prefab spawns, used as the origin that cell offsets are
        /// added to.
        /// </summary>
        private Vector3 oringePos;
        //背景宽度占有块数
        public int widthNum;
        /// <summary>
        /// Cell GameObjects keyed by index 0 to size-1. The dictionary is filled with Add, so
        /// DestroyScene must replace it before another build.
        /// </summary>
        public Dictionary<int, GameObject> BlocksDic = new Dictionary<int, GameObject>();
        /// <summary>
        /// World positions captured by SetBlockPos under the same keys as BlocksDic.
        /// </summary>
        public Dictionary<int, Vector3> BlocksPosDic = new Dictionary<int, Vector3>();
        /// <summary>
        /// Ordered road per colour index. Position 0 is where drawing began and the last entry is
        /// the newest cell, which AddBlockToRoads and IsNearBlock(int) compare against.
        /// </summary>
        public Dictionary<int, List<ConnectGameBlock>> ColorRoadsDic = new Dictionary<int, List<ConnectGameBlock>>();

        //是否是引导界面
        public bool isGuide;
        //已经提示过的颜色
        private List<int> HasHintedColor = new List<int>();
        /// <summary>
        /// Cars in edgeList order, so Cars[i] belongs to colour i and CarMoveAnimation pairs it
        /// with solution path i.
        /// </summary>
        private List<GameObject> Cars = new List<GameObject>();

        /// <summary>
        /// Needs a freshly loaded DataModel and an empty BlocksDic, because keys are added with
        /// Add. All cells are created before any endpoint is marked, so the edgeList indexes can be
        /// looked up.
        /// </summary>
        public void BuilderGame()
        {
            Transform Parent;
            Transform CarParent;
            // The guide view stands in whenever gamingView is unset; it is then also handed to
            // every cell below.
            if (gamingView == null)
            {
                Parent = GuideView.Gamearea;
                CarParent = GuideView.transform.Find("Car");
            }
            else
            {
                Parent = gamingView.Gamearea;
                CarParent = gamingView.transform.Find("Car");
            }

            int size = ConnectGameDataManager.Instance.DataModel.size;
            widthNum = ConnectGameDataManager.Instance.DataModel.widthNum;

            var Block = Resources.Load<GameObject>("Block");
            var Car = Resources.Load<GameObject>("Car");
            // The car prefab and the grid layout both get this size, so cars match cells. The
            // GridLayoutGroup places the instantiated cells, since no positions are set here.
            BlockSize = Parent.GetComponent<RectTransform>().sizeDelta / widthNum;
            Car.GetComponent<RectTransform>().sizeDelta = BlockSize;
            var grid = Parent.GetComponent<GridLayoutGroup>();
            grid.cellSize = BlockSize;
            //start build from left top
            for (int i = 0; i < size; i++)
            {
                // Cells start empty, with no type and no colour, and get a back-reference so they
                // can call into this builder.
                GameObject block = GameObject.Instantiate(Block, Parent);
                var cell = block.GetComponent<ConnectGameBlock>();
                cell.type = BlockType.none;
                cell.NumIndex = i;
                cell.ColorIndex = nullColor;
                cell.Builder = this;
                if (GuideView != null)
                {
                    cell.GuideView = GuideView;
                }
                BlocksDic.Add(i, block);
            }

            //build head and tail 
            var edgeList = ConnectGameDataManager.Instance.DataModel.edgeList;
            var blockColorList = ConnectGameDataManager.Instance.BlockColorlist;
            var blockBottomColorlist = ConnectGameDataManager.Instance.BlockBottomColorlist;
            // Each edgeList entry is a pair [first end, second end] of cell indexes. Entry i
            // becomes colour i and takes sprite car_i plus the i-th entries of both colour lists.
            for (int i = 0; i < edgeList.Count; i++)
            {
                var headblock = BlocksDic[edgeList[i][0]].GetComponent<ConnectGameBlock>();
                GameObject car = GameObject.Instantiate(Car, new Vector3(headblock.transform.position.x, headblock.transform.position.y, 0), Quaternion.identity, CarParent);
                car.GetComponent<Image>().sprite = UGUIAtlasSpriteLoader.Instance.Load("car_" + i, "GameView");
                oringePos = car.GetComponent<RectTransform>().anchoredPosition;
                // The car is offset from the origin by (0.5 + column, 0.5 + row) cells, the centre
                // of the first end's cell. With widthNum 5 and index 7 that is column 2, row 1, so
                // x grows by 2.5 cell widths and y by 1.5 cell heights.
                car.GetComponent<RectTransform>().anchoredPosition = new Vector3(oringePos.x + BlockSize.x * (0.5f + edgeList[i][0] % widthNum), oringePos.y + BlockSize.y * (0.5f + edgeList[i][0] / widthNum));
                Cars.Add(car);
                headblock.roadImg.color = blockColorList[i];
                headblock.bottomImg.color = blockBottomColorlist[i];
                headblock.type = BlockType.head;
                headblock.roadImg.enabled = true;
                headblock.bottomImg.enabled = true;
                headblock.ColorIndex = i;
                // Both ends start as head; SetHeadAndTail later turns the other end into tail once
                // one end is chosen. Only this second end shows the roadEnd marker.
                var tailBlock = BlocksDic[edgeList[i][1]].GetComponent<ConnectGameBlock>();
                tailBlock.roadImg.color = blockColorList[i];
                tailBlock.bottomImg.color = blockBottomColorlist[i];
                tailBlock.roadEnd.enabled = true;
                tailBlock.roadImg.enabled = true;
                tailBlock.bottomImg.enabled = true;
                tailBlock.type = BlockType.head;
                tailBlock.ColorIndex = i;
            }

        }

        /// <summary>
        /// Snapshots each cell's current world position. Keys are added, so calling it twice
        /// without clearing BlocksPosDic throws ArgumentException.
        /// </summary>
        public void SetBlockPos()
        {
            foreach (var item in BlocksDic)
            {
                BlocksPosDic.Add(item.Key, item.Value.transform.position);
            }
        }

        /// <summary>
        /// Same cell-centre formula used for the cars, but with every input passed in and z fixed
        /// at 0. For example, index 12 with widthNum 5 and a cell size of 100 gives the origin plus
        /// (250, 250).
        /// </summary>
        public Vector3 GetBlockPos(int Index, Vector3 OringePos, Vector2 BlockSize, int widthNum)
        {
            return new Vector3(OringePos.x + BlockSize.x * (0.5f + Index % widthNum),
                OringePos.y + BlockSize.y * (0.5f + Index / widthNum), 0);
        }

        /// <summary>
        /// Gives the partner end of block's pair the opposite role, so the end that is passed in
        /// ends up as head.
        /// </summary>
        public void SetHeadAndTail(ConnectGameBlock block)
        {
            var edgeList = ConnectGameDataManager.Instance.DataModel.edgeList;
            int NeighborIndex = -1;
            // Scans every pair; l[1 - j] is the other entry of a two-entry pair, so for the pair
            // [3, 17] and block 17, j is 1 and the partner is 3. Block must be listed in edgeList,
            // otherwise NeighborIndex stays -1 and BlocksDic has no such key.
            foreach (var l in edgeList)
            {
                for (int j = 0; j < l.Count; j++)
                {
                    if (block.NumIndex == l[j])
                    {
                        NeighborIndex = l[1 - j];
                    }
                }
            }
            var otherEnd = BlocksDic[NeighborIndex].GetComponent<ConnectGameBlock>();
            // A head keeps its role and makes its partner tail. A tail swaps roles with its
            // partner. Any other type changes nothing.
            if (block.type == BlockType.head)
            {
                otherEnd.type = BlockType.tail;
            }
            else
            {
                if (block.type == BlockType.tail)
                {
                    block.type = BlockType.head;
                    otherEnd.type = BlockType.tail;
                }
            }
        }

        /// <summary>
        /// Destroys every cell and car and replaces the block, road and car collections with new
        /// empty ones, so the next BuilderGame can Add the same keys again.
        /// </summary>
        public void DestroyScene()
        {
            foreach (var item in BlocksDic)
            {
                GameObject.Destroy(item.Value);
            }
            BlocksDic = new Dictionary<int, GameObject>();
            ColorRoadsDic = new Dictionary<int, List<ConnectGameBlock>>();
            foreach (var obj in Cars)
            {
                GameObject.Destroy(obj);
            }
            Cars = new List<GameObject>();
        }
        //把块块些道连接列表
        public bool AddBlockToRoads(ConnectGameBlock block)
        {
            int count = ColorRoadsDic[curDrawIndex].Count;
            if (ColorRoadsDic[curDrawIndex][count - 1].type != BlockType.tail)
            {
                if (IsNearBlock(block.NumIndex, ColorRoadsDic[curDrawIndex][count - 1].NumIndex))
                {
                    ColorRoadsDic[curDrawIndex].Add(block);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adjacency in the row-major grid: indexes one apart count only within the same row, and
        /// indexes widthNum apart only within the same column. With widthNum 5, 4 and 5 differ by 1
        /// but lie in rows 0 and 1, so they are not neighbours; 3 and 8 share column 3 and are.
        /// </summary>
        bool IsNearBlock(int curIndex, int targetIndex)
        {
            int widthNum = ConnectGameDataManager.Instance.DataModel.widthNum;
            if (Mathf.Abs(curIndex - targetIndex) == 1 && curIndex / widthNum == targetIndex / widthNum)
                return true;
            else if (Mathf.Abs(curIndex - targetIndex) == widthNum && curIndex % widthNum == targetIndex % widthNum)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Same test as the private overload, made against the last cell of the current colour's
        /// road, which must be non-empty.
        /// </summary>
        public bool IsNearBlock(int curIndex)
        {
            int count = ColorRoadsDic[curDrawIndex].Count;
            int targetIndex = ColorRoadsDic[curDrawIndex][count - 1].NumIndex;
            int widthNum = ConnectGameDataManager.Instance.DataModel.widthNum;
            if (Mathf.Abs(curIndex - targetIndex) == 1 && curIndex / widthNum == targetIndex / widthNum)
                return true;
            else if (Mathf.Abs(curIndex - targetIndex) == widthNum && curIndex % widthNum == targetIndex % widthNum)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Selects the colour to draw and marks drawing as started. An existing road for that
        /// colour is kept as it is; otherwise an empty one is created.
        /// </summary>
        public void CreateRoads(Int32 colorindex)
        {
            curDrawIndex = colorindex;
            isDrawing = true;
            if (ColorRoadsDic.ContainsKey(colorindex))
            {

            }
            else
            {
                ColorRoadsDic.Add(colorindex, new List<ConnectGameBlock>());
            }
        }

        /// <summary>
        /// Cuts a colour's road at block. By default block stays as the new last cell; with iscross
        /// it is dropped too. For a six-cell road with block at position 2, removeCount is 3, so
        /// the default removes positions 3 to 5 and iscross removes 2 to 5. Block must be in that
        /// road.
        /// </summary>
        public void RemoveExtraRoads(Int32 colorindex, ConnectGameBlock block, bool iscross = false)
        {
            int index = ColorRoadsDic[colorindex].FindIndex(t => t == block);
            int removeCount = ColorRoadsDic[colorindex].Count - index - 1;
            if (iscross)
            {
                ColorRoadsDic[colorindex].RemoveRange(index, removeCount + 1);
            }
            else
            {
                // When block is already last, index + 1 equals Count and nothing is removed.
                if ((index + 1 < ColorRoadsDic[colorindex].Count) && !iscross)
                {
                    ColorRoadsDic[colorindex].RemoveRange(index + 1, removeCount);
                }
            }
        }

        /// <summary>
        /// Resets every cell's look, then rebuilds type, colour and neighbour coordinates from
        /// ColorRoadsDic, so the road lists alone decide how the cells are restyled.
        /// </summary>
        private void SetBlockCoordinate()
        {

            foreach (var item in BlocksDic)
            {
                var block = item.Value.GetComponent<ConnectGameBlock>();
                block.roadImg.sprite = UGUIAtlasSpriteLoader.Instance.Load("co_road0", "GameView");
                var color = block.roadImg.color;
                color.a = 1;
                block.roadImg.color = color;
                block.roadLineImg.enabled = false;
                // Endpoints keep their type and colour. Every other cell is cleared here and
                // regains road state only if some road still lists it.
                if (!(block.type == BlockType.head || block.type == BlockType.tail))
                {
                    block.type = BlockType.none;
                    block.ColorIndex = nullColor;
                    block.roadImg.enabled = false;
                    block.bottomImg.enabled = false;
                    block.roadLineImg.enabled = false;
                }
            }

            var blockColorList = ConnectGameDataManager.Instance.BlockColorlist;
            var blockBottomColorlist = ConnectGameDataManager.Instance.BlockBottomColorlist;
            //build rotation and each block coordinate
            foreach (var item in ColorRoadsDic)
            {
                // Runs from the last cell back to the first, because each cell copies the curPos
                // of the cell after it, which must already be set in this pass.
                for (int i = item.Value.Count - 1; i > -1; i--)
                {
                    item.Value[i].roadImg.color = blockColorList[item.Key];
                    item.Value[i].bottomImg.color = blockBottomColorlist[item.Key];
                    // In the guide, cells on the current colour's solution path are drawn at 20%
                    // alpha, whichever road holds them.
                    if (isGuide && CheckIsGuideRoads(item.Value[i]))
                    {
                        Color roadcolor = item.Value[i].roadImg.color;
                        roadcolor.a = 0.2f;
                        item.Value[i].roadImg.color = roadcolor;
                    }
                    if (!(item.Value[i].type == BlockType.head || item.Value[i].type == BlockType.tail))
                    {
                        item.Value[i].type = BlockType.road;
                        item.Value[i].ColorIndex = item.Key;
                    }
                    int widthNum = ConnectGameDataManager.Instance.DataModel.widthNum;
                    // Coordinates are (row, column): with widthNum 5, index 7 becomes (1, 2).
                    Vector2 curPos = new Vector2(item.Value[i].NumIndex / widthNum, item.Value[i].NumIndex % widthNum);
                    // The first cell has no previous neighbour and the last has no next one; a
                    // one-cell road gets nullPos on both sides.
                    if (i == 0)
                    {
                        if (i + 1 <= item.Value.Count - 1)
                        {
                            item.Value[i].Coordinate = new BlockCoordinate(nullPos, curPos, item.Value[i + 1].Coordinate.curPos);
                        }
                        else
                        {
                            item.Value[i].Coordinate = new BlockCoordinate(nullPos, curPos, nullPos);
                        }

                    }
                    else
                    {
                        Vector2 lastPos = new Vector2(item.Value[i - 1].NumIndex / widthNum, item.Value[i - 1].NumIndex % widthNum);
                        if (i == item.Value.Count - 1)
                        {
                            item.Value[i].Coordinate = new BlockCoordinate(lastPos, curPos, nullPos);
                        }
                        else
                        {
                            item.Value[i].Coordinate = new BlockCoordinate(lastPos, curPos, item.Value[i + 1].Coordinate.curPos);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when block's index appears in the current colour's solution path.
        /// </summary>
        bool CheckIsGuideRoads(ConnectGameBlock block)
        {
            List<List<int>> successPathList = ConnectGameDataManager.Instance.DataModel.successPathList;
            for (int j = 0; j < successPathList[curDrawIndex].Count; j++)
            {
                if (block.NumIndex == successPathList[curDrawIndex][j])
                {
                    return true;
                }
            }
            return false;
        }
        //draw roads
        public void DrawRoad()
        {
            SetBlockCoordinate();
            foreach (var item in ColorRoadsDic)//通过颜色作为键值
            {
                // Both ends use the end piece, turned toward their single neighbour. A one-cell
                // road gets no sprite here and keeps the state SetBlockCoordinate left it in.
                if (item.Value.Count > 1)//保证头尾有路径
                {
                    item.Value[item.Value.Count - 1].roadImg.enabled = true;
                    item.Value[item.Value.Count - 1].bottomImg.enabled = true;
                    item.Value[item.Value.Count - 1].roadLineImg.enabled = true;
                    item.Value[item.Value.Count - 1].roadImg.sprite = UGUIAtlasSpriteLoader.Instance.Load("co_road1", "GameView");
                    item.Value[item.Value.Count - 1].roadLineImg.sprite = UGUIAtlasSpriteLoader.Instance.Load("co_line1", "GameView");
                    var toLast = item.Value[item.Value.Count - 1].Coordinate.lastPos - item.Value[item.Value.Count - 1].Coordinate.curPos;
                    item.Value[item.Value.Count - 1].RotationRoad(toLast);
                    item.Value[0].roadImg.enabled = true;
                    item.Value[0].bottomImg.enabled = true;
                    item.Value[0].roadLineImg.enabled = true;
                    item.Value[0].roadImg.sprite = UGUIAtlasSpriteLoader.Instance.Load("co_road1", "GameView");
                    item.Value[0].roadLineImg.sprite = UGUIAtlasSpriteLoader.Instance.Load("co_line1", "GameView");
                    var toNext = item.Value[0].Coordinate.nextPos - item.Value[0].Coordinate.curPos;
                    item.Value[0].RotationRoad(toNext);
                }

                if (item.Value.Count > 2)
                {
                    for (int i = 1; i < item.Value.Count - 1; i++)
                    {
                        // Subtracting the next neighbour from the previous one separates straight
                        // cells from bends. Last (1,2) and next (2,3) give (-1,-1), a corner; last
                        // (1,1) and next (1,3) give (0,-2), a straight run.
                        var span = item.Value[i].Coordinate.lastPos - item.Value[i].Coordinate.nextPos;
                        if ((span.x != 0) && (span.y != 0))//拐角
                        {
                            item.Value[i].roadImg.enabled = true;
                            item.Value[i].bottomImg.enabled = true;
                            item.Value[i].roadLineImg.enabled = true;
                            item.Value[i].roadImg.sprite = UGUIAtlasSpriteLoader.Instance.Load("co_road3", "GameView");
                            item.Value[i].roadLineImg.sprite = UGUIAtlasSpriteLoader.Instance.Load("co_line3", "GameView");
                        }
                        else
                        {
                            item.Value[i].roadImg.enabled = true;
                            item.Value[i].bottomImg.enabled = true;
                            item.Value[i].roadLineImg.enabled = true;
                            item.Value[i].roadImg.sprite = UGUIAtlasSpriteLoader.Instance.Load("co_road2", "GameView");
                            item.Value[i].roadLineImg.sprite = UGUIAtlasSpriteLoader.Instance.Load("co_line2", "GameView");
                        }
                        // The three-point overload orients a middle piece from both neighbours,
                        // while the ends above use a single direction vector.
                        item.Value[i].RotationRoad(item.Value[i].Coordinate.lastPos, item.Value[i].Coordinate.curPos, item.Value[i].Coordinate.nextPos);
                    }
                }
            }
        }

        /// <summary>
        /// Moves each car along its colour's drawn road, ordered from that car's start cell, and
        /// calls CompleteAction once after the last car finishes.
        /// </summary>
        void CarMoveAnimation(Action CompleteAction)
        {
            Transform Parent;
            if (gamingView == null)
            {
                Parent = GuideView.Gamearea;
            }
            else
            {
                Parent = gamingView.Gamearea;
            }

            var startEndList = ConnectGameDataManager.Instance.DataModel.successPathList;
            var RightPathList = new List<List<int>>();
            // For solution path i, finds the drawn road that holds the path's first index. A match
            // at position 0 copies the road in order; a match at any other position copies it
            // reversed. Writing to RightPathList[i] right after the Add relies on exactly one
            // match per path, found in path order.
            for (int i = 0; i < startEndList.Count; i++)
            {
                foreach (var path in ColorRoadsDic)
                {
                    for (int j = 0; j < path.Value.Count; j++)
                    {
                        if (startEndList[i][0] == path.Value[j].NumIndex)
                        {
                            if (j == 0)
                            {
                                RightPathList.Add(new List<int>());
                                for (int k = 0; k < path.Value.Count; k++)
                                {
                                    RightPathList[i].Add(path.Value[k].NumIndex);
                                }
                            }
                            else
                            {
                                RightPathList.Add(new List<int>());
                                for (int k = 0; k < path.Value.Count; k++)
                                {
                                    RightPathList[i].Add(path.Value[path.Value.Count - 1 - k].NumIndex);
                                }
                            }

                        }
                    }
                }
            }
            var PathList = new List<Vector3[]>();
            for (int i = 0; i < RightPathList.Count; i++)
            {
                List<Vector3> path = new List<Vector3>();
                for (int j = 0; j < RightPathList[i].Count; j++)
                {
                    // Each cell's world position goes to screen space through the camera named
                    // Main Camera, then back to a world point on the play area's plane, giving the
                    // car path's waypoints.
                    Vector2 ScreenPoint = RectTransformUtility.WorldToScreenPoint(GameObject.Find("Main Camera").GetComponent<Camera>(), BlocksDic[RightPathList[i][j]].transform.position);
                    Vector3 BlockPos;
                    RectTransformUtility.ScreenPointToWorldPointInRectangle(Parent.GetComponent<RectTransform>(), ScreenPoint, GameObject.Find("Main Camera").GetComponent<Camera>(), out BlockPos);
                    path.Add(BlockPos);
                }
                PathList.Add(path.ToArray());
            }
            // Shared completion counter: every tween's callback increments it, and only the one
            // that reaches PathList.Count calls CompleteAction. With no paths, CompleteAction is
            // never called.
            int count = 0;
            for (int i = 0; i < PathList.Count; i++)
            {
                // With SetSpeedBased, DOTween reads the 3 as a speed in units per second, so
                // longer roads take longer. The path is linear in top-down 2D mode, and SetLookAt
                // keeps the car turned along its direction of travel.
                Cars[i].transform.DOPath(PathList[i], 3, PathType.Linear, PathMode.TopDown2D, 5, Color.red).SetSpeedBased().SetLookAt(0.01f, Vector3.forward, Vector3.right).SetEase(Ease.Linear).OnComplete(() =>
                {
                    count++;
                    if (count == PathList.Count)
                    {
                        CompleteAction();
                    }
                });
            }
        }

        /// <summary>
        /// Leaves input enabled only on the cells of solution path index; every other cell stops
        /// receiving raycasts.
        /// </summary>
        public void SetBlocksRaycastInGuideView(int index)
        {
            var successPath = ConnectGameDataManager.Instance.DataModel.successPathList;
            foreach (var item in BlocksDic)
            {
                item.Value.GetComponent<ConnectGameBlock>().SetRaycastTarget(false);
                for (int i = 0; i < successPath[index].Count; i++)
                {
                    if (item.Key == successPath[index][i])
                    {
                        item.Value.GetComponent<ConnectGameBlock>().SetRaycastTarget(true);
                    }
                }
            }
        }

        //玩法提示功能
        public void GameHint()
        {
            int count = ConnectGameDataManager.Instance.DataModel.successPathList.Count;
            int HintColor = -1;

            // Draws again until CheckHadBuildColor reports an unsolved colour, so at least one
            // colour must be unsolved when this is called.
            HintColor = UnityEngine.Random.Range(0, count);
            while (CheckHadBuildColor(HintColor))/*处于成功状态*/
            {
                HintColor = UnityEngine.Random.Range(0, count);
            }
            HasHintedColor.Add(HintColor);
            var ColorList = ConnectGameDataManager.Instance.DataModel.successPathList[HintColor];
            if (ColorRoadsDic.ContainsKey(HintColor))
            {

            }
            else
            {
                ColorRoadsDic.Add(HintColor, new List<ConnectGameBlock>());
            }
            // Whatever road the colour had is discarded and rebuilt from the solution path.
            ColorRoadsDic[HintColor] = new List<ConnectGameBlock>();
            for (int i = 0; i < ColorList.Count; i++)
            {
                var block = BlocksDic[ColorList[i]].GetComponent<ConnectGameBlock>();
                // A solution cell owned by another colour cuts that colour's road at the cell,
                // dropping the cell and everything drawn after it. Coordinates are then refreshed
                // before this road is laid.
                if (block.ColorIndex != HintColor && block.ColorIndex != nullColor)
                {
                    RemoveExtraRoads(block.ColorIndex, block, true);
                    SetBlockCoordinate();
                }
                block.SetRaycastTarget(false);
                // The first solution cell becomes head and the last becomes tail, regardless of
                // which end the player had started from.
                if (i == 0)
                {
                    block.type = BlockType.head;
                }
                if (i == ColorList.Count - 1)
                {
                    block.type = BlockType.tail;
                }
                ColorRoadsDic[HintColor].Add(block);
            }
            DrawRoad();
            // The hint may complete the board, so the win check runs immediately.
            CheckedWin();
        }

        /// <summary>
        /// True only when every cell of the colour's solution path has that ColorIndex and sits in
        /// that colour's road. A missing road counts as unsolved.
        /// </summary>
        bool CheckHadBuildColor(int HintColor)
        {
            var ColorList = ConnectGameDataManager.Instance.DataModel.successPathList[HintColor];
            for (int i = 0; i < ColorList.Count; i++)
            {
                var block = BlocksDic[ColorList[i]].GetComponent<ConnectGameBlock>();
                if (block.ColorIndex != HintColor)
                {
                    return false;
                }
                else
                {
                    if (ColorRoadsDic.ContainsKey(HintColor) && !ColorRoadsDic[HintColor].Contains(block))
                    {
                        return false;
                    }
                    if (!ColorRoadsDic.ContainsKey(HintColor))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Compares only lengths: a road as long as the current colour's solution path counts as a
        /// success.
        /// </summary>
        public bool CheckCurColorRoadsSuccess()
        {
            if (ColorRoadsDic[curDrawIndex].Count == ConnectGameDataManager.Instance.DataModel.successPathList[curDrawIndex].Count)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A win needs a road for every colour, each with two or more cells including a head and a
        /// tail, and every grid cell covered by some road. A missing, short or open road returns
        /// silently. Complete roads that leave gaps make the empty cells flash.
        /// </summary>
        public void CheckedWin()
        {
            var ColorList = ConnectGameDataManager.Instance.DataModel.successPathList;
            if (ColorRoadsDic.Count == ColorList.Count)
            {
                bool HadHeadBlock = false;
                bool HadTailBlock = false;
                foreach (var item in ColorRoadsDic)
                {
                    HadHeadBlock = false;
                    HadTailBlock = false;
                    if (item.Value.Count < 2)
                    {
                        return;
                    }
                    foreach (var block in item.Value)
                    {
                        if (block.type == BlockType.head)
                        {
                            HadHeadBlock = true;
                        }
                        if (block.type == BlockType.tail)
                        {
                            HadTailBlock = true;
                        }
                    }
                    if (!HadHeadBlock || !HadTailBlock)
                    {
                        return;
                    }
                }
                if (checkAllBlockFilled())
                {
                    foreach (var item in ColorRoadsDic)
                    {
                        foreach (var block in item.Value)
                        {
                            block.SetRaycastTarget(false);
                        }
                    }

                    // In the main view an overlay blocks touch while the cars drive.
                    // GamePassAction then runs unless the view has already set hadSkipCarMove.
                    if (gamingView != null)
                    {

                        gamingView.Notouch.SetActive(true);
                        CarMoveAnimation(() =>
                            {
                                gamingView.Notouch.SetActive(false);
                                if (!gamingView.hadSkipCarMove)
                                {
                                    GamePassAction(0f);
                                }
                            });
                    }
                    else
                    {
                        // The guide always goes on to GamePassAction after the cars arrive.
                        CarMoveAnimation(() => { GamePassAction(0f); });
                    }
                }
                else
                {
                    NotFillBlockDoFlash();
                }
            }
        }


        /// <summary>
        /// Stops the flashing started by NotFillBlockDoFlash: cells with no road image have their
        /// coroutines stopped and their bottom image hidden. In the main view the tip text is
        /// hidden as well.
        /// </summary>
        public void StopBlockFlash()
        {
            if (isPlayingFlash)
            {
                if (gamingView != null)
                {
                    gamingView.tipstext.enabled = false;
                }
                foreach (var item in BlocksDic)
                {
                    var block = item.Value.GetComponent<ConnectGameBlock>();
                    if (!block.roadImg.enabled)
                    {
                        block.StopAllCoroutines();
                        block.bottomImg.enabled = false;
                    }
                }
                isPlayingFlash = false;
            }


        }

        /// <summary>
        /// Flashes every cell whose bottom image is off, meaning it is neither an endpoint nor a
        /// road cell as styled by DrawRoad.
        /// </summary>
        private void NotFillBlockDoFlash()
        {
            isPlayingFlash = true;
            if (gamingView != null)
            {
                gamingView.tipstext.enabled = true;
            }
            foreach (var item in BlocksDic)
            {
                var block = item.Value.GetComponent<ConnectGameBlock>();
                if (!block.bottomImg.enabled)
                {
                    block.DoFlash();
                }
            }
        }

        /// <summary>
        /// Marks each index that any road touches; a cell in two roads is simply marked twice. Any
        /// unmarked index means the board is not full. Road indexes must be below size.
        /// </summary>
        private bool checkAllBlockFilled()
        {
            int size = ConnectGameDataManager.Instance.DataModel.size;
            int[] nums = new int[size];
            foreach (var item in ColorRoadsDic)
            {
                foreach (var block in item.Value)
                {
                    nums[block.NumIndex] = 1;
                }
            }
            for (int i = 0; i < nums.Length; i++)
            {
                if (nums[i] == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Takes one of three routes. The guide finishes the guide and shows the clearance view
        /// after delaytime. A daily puzzle counts progress, logs it and shows its own view at once.
        /// A regular level records completion and shows the clearance view after delaytime.
        /// </summary>
        public void GamePassAction(float delaytime)
        {
            if (this.GuideView != null)
            {
                MonoSingleton<ConnectGameManager>.Instance.CompleteConnectGuide();
                MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() =>
                {
                    var gameclearance = WindowManagerV2.ShowView("SlideCarGameClearanceView", (int)WindowLayerV2.Window, false, true, true, 0).GetComponent<SlideCarGameClearance>();
                    gameclearance.from = "ConnectPuzzle";
                    gameclearance.GameSelection = ConnectGameProgressManager.Instance;
                    gameclearance.GameGlobalIndex = -1;
                    gameclearance.IsFirstFinishThisGameLevel = true;
                    gameclearance.NextGameAction = this.PrepareNextLevelAfterGuide;
                }, delaytime);

            }
            else
            {
                // A set DailyPuzzlePassed callback marks this run as a daily puzzle.
                if (this.gamingView.DailyPuzzlePassed != null)
                {
                    this.gamingView.DailyPuzzlePassed.Invoke();
                    var gameclearance = WindowManagerV2.ShowView("SlideCarGameDailyPuzzleClearanceView", (int)WindowLayerV2.Window, false, true, true, 0).GetComponent<DailyPuzzleClearanceView>();
                    gameclearance.gameObject.SetActive(true);
                    gameclearance.GameSelection = ConnectGameProgressManager.Instance;
                    gameclearance.from = "daily_linelink";
                    gameclearance.NextGameAction = PrepareNextDailyPuzzleLevel;
                    var dailyLevel = Singleton<DailyChallengesManager>.Instance.CurLineLink;
                    // The index passed to this view is one-based: GameGlobalIndex plus 1.
                    var globalIndex = ConnectGameProgressManager.Instance.GameGlobalIndex(dailyLevel.chapter, dailyLevel.stage, dailyLevel.game) + 1;
                    gameclearance.GameGlobalIndex = globalIndex;
                    DailyChallengesManager daManager = Singleton<DailyChallengesManager>.Instance;
                    // Progress is incremented before it is read, so the view and the event both
                    // get the new count. With daily index 2 and new progress 3, the logged value
                    // is 3_line_link_3.
                    daManager.addLineLinkProgress();
                    gameclearance.CurGameProgress = daManager.LineLinkProgress;
                    int levelNum = daManager.curDailyChallengeIndex + 1;
                    int currentTask = daManager.LineLinkProgress;
                    Singleton<EventLogger>.Instance.LogEvent("play_daily_puzzle", "game_info", levelNum.ToString() + "_line_link_" + currentTask.ToString());
                }
                else
                {
                    ConnectGameLevel levelData = MonoSingleton<ConnectGameManager>.Instance.curlevel;
                    // Read before DidPlay records the finish, so IsFirstFinishThisGameLevel
                    // reflects the state before this win.
                    bool hasFinishedBefore = ConnectGameProgressManager.Instance.GameState(levelData.chapter, levelData.stage, levelData.level) == GameCompleteState.played;

                    //Record the Level finish status
                    ConnectGameProgressManager.Instance.DidPlay(
                        levelData.chapter,
                        levelData.stage,
                        levelData.level
                    );

                    MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() =>
                    {
                        var gameclearance = WindowManagerV2.ShowView("SlideCarGameClearanceView", (int)WindowLayerV2.Window, false, true, true, 0).GetComponent<SlideCarGameClearance>();
                        gameclearance.from = "ConnectPuzzle";
                        gameclearance.gameObject.SetActive(true);
                        gameclearance.GameSelection = ConnectGameProgressManager.Instance;
                        gameclearance.GameGlobalIndex = ConnectGameProgressManager.Instance.GameGlobalIndex(levelData.chapter, levelData.stage, levelData.level);
                        gameclearance.IsFirstFinishThisGameLevel = !hasFinishedBefore;
                        gameclearance.NextGameAction = this.PrepareNextLevel;
                    }, delaytime);
                }

            }
        }

        /// <summary>
        /// Chooses the next level, shows an ad first only when the caller didn't skip ads, the
        /// player isn't VIP and both ad gates allow it, and enters that level in every case.
        /// </summary>
        private void PrepareNextLevel(bool skipsAdsShow)
        {
            ConnectGameLevel curLevel = MonoSingleton<ConnectGameManager>.Instance.curlevel;
            ConnectGameLevel nextLevel = MonoSingleton<ConnectGameManager>.Instance.GetNextLevel(curLevel);
            bool shouldShowAd = !skipsAdsShow && !MonoSingleton<PurchaseManager>.Instance.Is_Vip && AfterFinishGameAdControl.CanShowAdAfterFinishGame()
                && !(Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldBeFreeOfAds());
            if (shouldShowAd)
            {
                int globalStageNumber = ConnectGameProgressManager.Instance.GameGlobalIndex(curLevel.chapter, curLevel.stage, curLevel.level);
                var startTime = Time.realtimeSinceStartup;
                // The level change waits for the ad callback and happens whether or not the ad
                // showed. Successful interstitials and videos are logged; interstitials also log
                // the seconds elapsed since the request.
                Singleton<GiftAdsShow.GiftAdsShowManager>.Instance.ShowAdAfterFinishStage("num_cargo_finish_stage", globalStageNumber, (GiftAdsShow.AdCompletionInfo completion) =>
                {
                    if (completion.showSuccess)
                    {
                        AfterFinishGameAdControl.DidShowAdAfterFinishGameSuccessfully();
                    }
                    if (completion.showSuccess && completion.adType == GiftAdsShow.AdCompletionInfo.AdTypeInterstitial)
                    {
                        Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.MarkImpressionOfInterstitials();
                        CarPuzzlesBehaviorEventsHelper.LogShowInterstitial("clear_level", completion.adPlatform, completion.placementId);
                        CarPuzzlesBehaviorEventsHelper.LogCompleteInterstitial(completion.placementId, completion.adPlatform, (int)(Time.realtimeSinceStartup - startTime));
                    }
                    else if (completion.showSuccess && completion.adType == GiftAdsShow.AdCompletionInfo.AdTypeVideo)
                    {
                        CarPuzzlesBehaviorEventsHelper.LogShowVideo("clear_level", completion.adPlatform, completion.placementId, completion.showSuccess);
                        CarPuzzlesBehaviorEventsHelper.LogCompleteVideo(completion.placementId, completion.adPlatform, completion.hasReward);
                    }
                    this.mEnterNextLevel(nextLevel);
                    CarPuzzlesBehaviorEventsHelper.LogShouldShowAds(shouldShowAd, completion.adType, completion.showSuccess);
                });
            }
            else
            {
                this.mEnterNextLevel(nextLevel);
                CarPuzzlesBehaviorEventsHelper.LogShouldShowAds(shouldShowAd, "unknown", true);
            }
        }

        private void PrepareNextDailyPuzzleLevel(bool skipads)
        {
            // After three daily tasks the window is closed and the challenge is reported as
            // passed.
            if (Singleton<DailyChallengesManager>.Instance.LineLinkProgress >= 3)//如果做完关卡任务
            {
                WindowManagerV2.CloseView((int)WindowLayerV2.Window);
                Singleton<DailyChallengesManager>.Instance.ChallengePassedAction(UserCoinManager.GameTypeForCoin.LineLink);
                return;
            }
            // Otherwise the next daily level is built from the challenge's current configuration
            // and entered in the same view after the scene is cleared.
            LineLinklevelconfig newConfig = Singleton<DailyChallengesManager>.Instance.CurLineLink;
            ConnectGameLevel newLevel = new ConnectGameLevel(newConfig.chapter, newConfig.stage, newConfig.game);
            this.DestroyScene();
            gamingView.EnterNextLevel(newLevel);
            // The logged level number uses chapter 0 and is one-based.
            int stageLevel = ConnectGameProgressManager.Instance.GameGlobalIndex(0, newConfig.stage, newConfig.game) + 1;
            CarPuzzlesBehaviorEventsHelper.LogStartLevelGame("line_link", "clear_page", stageLevel, "daily_puzzle", InstanceHolder.CoinManager.Coins);
        }

        /// <summary>
        /// Order matters: the new level becomes current and its data loads before the scene is
        /// cleared and the view enters it, so anything the view rebuilds from
        /// ConnectGameDataManager sees the new level.
        /// </summary>
        private void mEnterNextLevel(ConnectGameLevel nextLevel)
        {
            MonoSingleton<ConnectGameManager>.Instance.curlevel = nextLevel;
            ConnectGameDataManager.Instance.LoadGameData(nextLevel);
            this.DestroyScene();
            this.gamingView.EnterNextLevel(nextLevel);
        }

        /// <summary>
        /// Leaving the guide closes its view, loads level data through the manager and opens the
        /// main gaming view in its place.
        /// </summary>
        private void PrepareNextLevelAfterGuide(bool skipsAdsShow)
        {
            this.GuideView.CloseView();
            MonoSingleton<ConnectGameManager>.Instance.loadLeveldata();
            WindowManagerV2.ShowView("ConnectGamingView", (int)WindowLayerV2.Window, true, true, true, 0);
        }
    }
}
