/*
 * Generates a random puzzle on a square grid whose roads cover every cell, and writes it as JSON.
 * BuilderGameDate grows RoadCount − 1 roads by random walks, each starting on a free cell and,
 * after the first, next to an existing road. It then builds the last road greedily through cells
 * that have only one free neighbour. RoadPaths is the shared occupancy record read by CheckExited,
 * CheckAround, GetHeadBlock and IsfillAll. Any attempt that leaves a cell uncovered is discarded
 * and the grid rebuilt, so the returned model has every cell on exactly one road, with endpoints
 * in edgeList and ordered cells in successPathList.
 */
using ConnectGame;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ConnectGameDataBuilder
{
    List<List<int>> RoadPaths = new List<List<int>>();
    private List<int> allEdgeList;
    private ConnectGameDataModel Model;

    /// <summary>
    /// Writes one generated 7×7, seven-road puzzle as a single line to a fixed JSON resource path.
    /// The i-- repeats the iteration if a result, newline included, is shorter than five
    /// characters.
    /// </summary>
    public void Start() {
        StreamWriter sw = new StreamWriter("Assets/Symerix/ConnectGameCore/Resources/Connect_puzzle_7_7_1.json");

        for (int i = 0; i < 1; i++) {
            string DataStr = BuilderGameDate(7, 7) + "\n";
            if (DataStr.Length < 5) {
                i--;
                continue;
            }
            sw.Write(DataStr);
        }

        sw.Close();
        sw.Dispose();
    }

    /// <summary>
    /// widthNum is the side of the square grid and RoadCount the number of roads. The outer loop
    /// restarts from empty state until a layout fills every cell.
    /// </summary>
    string BuilderGameDate(int widthNum, int RoadCount) {

        while (true) {
            RoadPaths = new List<List<int>>();
            allEdgeList = new List<int>();

            int size = widthNum * widthNum;
            int[] blockArray = new int[size];
            Model = new ConnectGameDataModel();
            Model.widthNum = widthNum;
            Model.heightNum = widthNum;
            Model.size = size;

            // Last accepted walk direction, -1 before any step. It is reset only after a failed
            // road, so a new road's first step cannot reverse the previous road's last step.
            int lastDir = -1;

            //初始化
            for (int i = 0; i < widthNum * widthNum; i++) {
                blockArray[i] = i;
            }

            int HeadBlock;
            HeadBlock = Random.Range(0, widthNum * widthNum);
            allEdgeList.Add(HeadBlock);

            for (int j = 0; j < RoadCount - 1; j++) {

                if (RoadPaths.Count == 0) {
                    HeadBlock = Random.Range(0, widthNum * widthNum);
                }

                // With no roads yet, the random head is always free, so GetHeadBlock, which
                // samples existing roads, is only reached once RoadPaths has an entry. After a
                // road succeeds, HeadBlock still names its occupied head; after a failure it is
                // -1, which CheckExited treats as taken. Either way, a fresh head next to existing
                // roads is drawn.
                while (CheckExited(HeadBlock)) {
                    HeadBlock = GetHeadBlock(widthNum);
                }

                RoadPaths.Add(new List<int>());
                Model.edgeList.Add(new List<int>());
                Model.edgeList[j].Add(HeadBlock);

                Model.successPathList.Add(new List<int>());
                Model.successPathList[j].Add(HeadBlock);

                RoadPaths[j].Add(HeadBlock);
                int lastIndex = HeadBlock;

                // Each road gets widthNum² / RoadCount step attempts, which is 7 for a 7×7 grid
                // with seven roads. A blocked step still uses an attempt, so such a road has
                // between 1 and 8 cells.
                for (int i = 0; i < widthNum * widthNum / RoadCount; i++) {
                    int dir = Random.Range(0, 4);
                    // Here 0 is up, 1 left, 2 right and 3 down, so a sum of 3 means the exact
                    // reverse of lastDir. With lastDir = -1, no direction is rejected.
                    while (dir + lastDir == 3) {// 0 1 2 3
                        dir = Random.Range(0, 4);
                    }

                    if (dir == 0) {
                        if (lastIndex - widthNum >= 0 && !CheckExited(lastIndex - widthNum)) {
                            lastIndex -= widthNum;
                            RoadPaths[j].Add(lastIndex);

                            Model.successPathList[j].Add(lastIndex);
                            lastDir = dir;
                        }
                    } else if (dir == 3) {
                        if (lastIndex + widthNum < size && !CheckExited(lastIndex + widthNum)) {
                            lastIndex += widthNum;
                            RoadPaths[j].Add(lastIndex);

                            Model.successPathList[j].Add(lastIndex);
                            lastDir = dir;
                        }
                    } else if (dir == 1) {
                        if (lastIndex % widthNum != 0 && !CheckExited(lastIndex - 1)) {
                            lastIndex -= 1;
                            RoadPaths[j].Add(lastIndex);

                            Model.successPathList[j].Add(lastIndex);
                            lastDir = dir;
                        }
                    } else if (dir == 2) {
                        if (lastIndex % widthNum != widthNum - 1 && !CheckExited(lastIndex + 1)) {
                            lastIndex += 1;
                            RoadPaths[j].Add(lastIndex);

                            Model.successPathList[j].Add(lastIndex);
                            lastDir = dir;
                        }
                    }
                }

                int count = RoadPaths[j].Count;
                // A one-cell road has no distinct tail, so it is dropped from all three lists and
                // the same j is retried with a new head.
                if (count < 2) {
                    RoadPaths.RemoveAt(j);
                    Model.edgeList.RemoveAt(j);
                    Model.successPathList.RemoveAt(j);
                    HeadBlock = -1;
                    j--;
                    lastDir = -1;
                    continue;
                } else {
                    Model.edgeList[j].Add(RoadPaths[j][count - 1]);
                }
            }

            // The last road starts at the lowest-index free cell that has exactly one free
            // neighbour. RoadCount − 1 lists exist at this point, so the new ones land at index
            // RoadCount − 1.
            for (int i = 0; i < size; i++) {
                if (!CheckExited(i)) {
                    if (CheckAround(i, widthNum) >= 0) {
                        Model.edgeList.Add(new List<int>());
                        RoadPaths.Add(new List<int>());
                        Model.successPathList.Add(new List<int>());
                        Model.edgeList[RoadCount - 1].Add(i);
                        RoadPaths[RoadCount - 1].Add(i);
                        Model.successPathList[RoadCount - 1].Add(i);
                        break;
                    }
                }
            }
            int lastRoadIndex = -1;
            // If no free cell qualified, the last road was never created and the grid is
            // regenerated.
            if (Model.edgeList.Count < RoadCount) {
                continue;
            }

            lastRoadIndex = Model.edgeList[RoadCount - 1][0];
            // Extends the last road while its end has exactly one free neighbour. It stops at a
            // dead end or a fork, and the cell it stops on becomes the tail.
            while (CheckAround(lastRoadIndex, widthNum) >= 0) {
                lastRoadIndex = CheckAround(lastRoadIndex, widthNum);
                RoadPaths[RoadCount - 1].Add(lastRoadIndex);
                Model.successPathList[RoadCount - 1].Add(lastRoadIndex);
            }
            Model.edgeList[RoadCount - 1].Add(lastRoadIndex);
            // Any cell still uncovered, including isolated ones the greedy walk could not reach,
            // discards the whole layout.
            if (IsfillAll(widthNum)) {
                break;
            }
        }

        return LitJson.JsonMapper.ToJson(Model);
    }

    /// <summary>
    /// Negative indices count as occupied. Otherwise a cell is taken if any road list contains it,
    /// found by a linear scan of every road.
    /// </summary>
    bool CheckExited(int Index) {
        if (Index < 0) {
            return true;
        }
        foreach (var list in RoadPaths) {
            if (list.Contains(Index)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True only when every cell from 0 to MatrixOrder² − 1 lies on some road.
    /// </summary>
    bool IsfillAll(int MatrixOrder) {

        for (int i = 0; i < MatrixOrder * MatrixOrder; i++) {
            if (!CheckExited(i)) {
                return false;
            }
        }
        return true;
    }

    //Left 0 Right 1 Up 2  Down 3
    int GetHeadBlock(int MatrixOrder) {
        // Picks a random cell of a random road and a random direction, and returns the in-bounds
        // free neighbour in that direction, retrying otherwise. Direction codes follow the comment
        // above, unlike the walk in BuilderGameDate. RoadPaths must be non-empty, and the loop
        // continues until some road cell yields a free neighbour.
        while (true) {
            int RoadSum = RoadPaths.Count;
            int index = Random.Range(0, RoadSum);

            int PathCount = RoadPaths[index].Count;
            int startBlock = RoadPaths[index][Random.Range(0, PathCount)];
            int dir = Random.Range(0, 4);

            if (dir == 0 && startBlock % MatrixOrder != 0 && !CheckExited(startBlock - 1)) {
                startBlock -= 1;
                return startBlock;
            }
            if (dir == 1 && startBlock % MatrixOrder != MatrixOrder - 1 && !CheckExited(startBlock + 1)) {
                startBlock += 1;
                return startBlock;
            }
            if (dir == 2 && startBlock > MatrixOrder - 1 && !CheckExited(startBlock - MatrixOrder)) {
                startBlock -= MatrixOrder;
                return startBlock;
            }
            if (dir == 3 && startBlock + MatrixOrder < MatrixOrder * MatrixOrder && !CheckExited(startBlock + MatrixOrder)) {
                startBlock += MatrixOrder;
                return startBlock;
            }
        }
    }

    /// <summary>
    /// Returns the only free in-bounds neighbour of CurIndex, or -1 when there are none or several.
    /// For example, cell 0 on a 7×7 grid has right 1 and down 7 in bounds. With 1 taken and 7 free
    /// it returns 7; with both free it returns -1.
    /// </summary>
    int CheckAround(int CurIndex, int MatrixOrder) {
        int AroundSum = 0;
        int AllAroundSum = 0;
        int EmptyIndex = -1;
        //left
        if (CurIndex % MatrixOrder != 0) {
            AllAroundSum++;
            if (CheckExited(CurIndex - 1)) {
                AroundSum++;
            } else {
                EmptyIndex = CurIndex - 1;
            }
        }
        //right
        if (CurIndex % MatrixOrder != MatrixOrder - 1) {

            AllAroundSum++;
            if (CheckExited(CurIndex + 1)) {
                AroundSum++;
            } else {
                EmptyIndex = CurIndex + 1;
            }
        }
        //up
        if (CurIndex > MatrixOrder - 1) {
            AllAroundSum++;
            if (CheckExited(CurIndex - MatrixOrder)) {
                AroundSum++;
            } else {
                EmptyIndex = CurIndex - MatrixOrder;
            }
        }
        //down
        if (CurIndex + MatrixOrder < MatrixOrder * MatrixOrder) {

            AllAroundSum++;
            if (CheckExited(CurIndex + MatrixOrder)) {
                AroundSum++;
            } else {
                EmptyIndex = CurIndex + MatrixOrder;
            }

        }

        // AllAroundSum counts in-bounds neighbours and AroundSum the occupied ones, so their
        // difference is the number of free neighbours.
        if (AllAroundSum - AroundSum == 1) {
            return EmptyIndex;
        } else {
            return -1;
        }
    }
}
