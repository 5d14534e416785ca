/*
 * Runs one round of a sliding pipe puzzle. It turns a flat row-major layout list into cube models
 * and an [x, y] grid, and limits how far a cube may slide. It checks whether pipes connect a start
 * cell to a finish cell, then animates a light fill and a car along that path before opening a
 * clearance view and loading the next level or daily puzzle. Cells are addressed as index = y ×
 * width + x throughout, so mWidthNum is the stride for every conversion. CreateCubesByConfig must
 * run first, and CalculateSuccPathValueList sets the start and finish cells in mSuccPathList that
 * CheckGamePassAfterOneMove searches between. mWillShowClearance stops the car's arrival and
 * SkipSuccessAnimation from both opening the clearance view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SlideCarGame {
  public class SCGamingManager : Singleton<SCGamingManager> {

    #region Fields
    // 棋盘中
    public int mWidthNum;
    public int mHeightNum;

    /// <summary>
    /// Holds the cube models in layout order; it is rebuilt on every CreateCubesByConfig and is not
    /// reordered when cubes move in the grid.
    /// </summary>
    public SCGameModel GameModel;

    public Vector3 GameAreaOriginPos;
    public float CubeWidth;

    /// <summary>
    /// Grid lookup indexed [x, y]; SetCubeAtAxis rewrites entries, so it reflects where cubes sit
    /// now, while GameModel.Cubes keeps the original order.
    /// </summary>
    public SCCubeModel[, ] mCubeIndicator;

    public GameObject TargetCar;

    /// <summary>
    /// Set to true when a model is built and cleared when DoesMatchSuccPath succeeds.
    /// </summary>
    public bool CanFingerDrag = false;

    public GameSelectionInfo currentGameInfo;

    /// <summary>
    /// Created on the first CreateCubesByConfig and kept for later levels rather than replaced.
    /// </summary>
    public SCMoveHistory MoveHistory;

    /// <summary>
    /// Guards the clearance view: both the car's path completion and SkipSuccessAnimation check and
    /// set it, so whichever comes first opens the view and the other does nothing. It is reset per
    /// level in CreateCubesByConfig.
    /// </summary>
    private bool mWillShowClearance = false;
    /// <summary>
    /// Set to true only by SearchIteration on reaching the finish cell; it returns to false only in
    /// CreateCubesByConfig.
    /// </summary>
    private bool mDoesGamePass;
    /// <summary>
    /// Remembers the last value from GenerateThemeSerial so the next call can pick a different one.
    /// </summary>
    private int mLastThemeSerial;
    private bool mDuringGuide;
    public bool isDailyPuzzle = false;
    /// <summary>
    /// Invoked from GamePassAction when a daily puzzle is cleared, before the daily clearance view
    /// is shown.
    /// </summary>
    public System.Action DailyPuzzlePassedAction;

    #endregion

    #region Public Methods

    /// <summary>
    /// Flat row-major cell values for the current board.
    /// </summary>
    public List<int> mLayoutList = new List<int> ();
    /// <summary>
    /// Flat cell indices from the start cell to the finish cell. CalculateSuccPathValueList sets
    /// it, and SearchIteration replaces it with the path it finds.
    /// </summary>
    public List<int> mSuccPathList = new List<int> ();
    /// <summary>
    /// Expected value for each entry of mSuccPathList, in the same order; DoesMatchSuccPath
    /// compares against it.
    /// </summary>
    public List<int> mSuccPathValueList = new List<int> ();

    /// <summary>
    /// Picks the lowest playable game that has not been played yet as the starting game.
    /// </summary>
    public SCGamingManager () {
      currentGameInfo = SlideCarGameProgressManager.Instance.MinPlayableButNotPlayedGame ();
    }

    /// <summary>
    /// Next(1, 4) yields 1, 2 or 3, and the loop redraws until the value differs from the previous
    /// call. For example, after 2 the result is 1 or 3. The first call accepts any of the three,
    /// because the stored value starts at 0.
    /// </summary>
    public int GenerateThemeSerial () {
      int rt = 1;
      System.Random ran = new System.Random ();
      do {
        rt = ran.Next (1, 4);
      } while (rt == mLastThemeSerial);
      mLastThemeSerial = rt;
      return rt;
    }

/// <summary>
/// Loads a new board and resets the per-level pass flags. It must run before any grid lookup,
/// search or animation, because they all read mWidthNum and mCubeIndicator.
/// </summary>
public void CreateCubesByConfig(
      List<int> layoutList,
      int widthNum,
      int heightNum
    ) {

      // 棋盘
      mLayoutList = layoutList;
      mWidthNum = widthNum;
      mHeightNum = heightNum;

      GameModel = createGameModel();

      // 创建MoveHistory
      if (MoveHistory == null) {
        MoveHistory = new SCMoveHistory ();
      }

      mDoesGamePass = false;
      mWillShowClearance = false;
    }
    /// <summary>
    /// Builds one cube model per layout entry and places it in a freshly allocated grid. Entry i
    /// goes to x = i % width, y = i / width; with width 6, entry 14 lands at (2, 2). The layout
    /// must not hold more than widthNum × heightNum entries, or an index falls outside the grid.
    /// </summary>
    private SCGameModel createGameModel()
    {
      CanFingerDrag = true;
      mCubeIndicator = new SCCubeModel[mWidthNum, mHeightNum];

      SCGameModel rt = new SCGameModel ();

      for (int i = 0; i < mLayoutList.Count; i++) {
        int value = mLayoutList[i];

        int xIndex = i % mWidthNum;
        int yIndex = i / mWidthNum;

        SCCubeModel cube = new SCCubeModel ();
        cube.CubeID = i;
        cube.CubeType = cube.ConvertValueToType (value);
        cube.CubeValue = value;
        cube.xIndex = xIndex;
        cube.yIndex = yIndex;

        rt.Cubes.Add (cube);

        mCubeIndicator[xIndex, yIndex] = cube;
      }

      return rt;

    }

    /// <summary>
    /// Linear scan over GameModel.Cubes that returns the last cube with the given ID, or null if
    /// none. IDs are layout indices, so at most one matches.
    /// </summary>
    public SCCubeModel GetCubeModelByCubeID (int cubeID) {
      SCCubeModel rt = null;

      for (int i = 0; i < GameModel.Cubes.Count; i++) {
        var cube = GameModel.Cubes[i];
        if (cubeID == cube.CubeID) {
          rt = cube;
        }
      }

      return rt;
    }

/// <summary>
/// Returns null for any coordinate outside the board instead of throwing, so callers can probe
/// neighbours freely.
/// </summary>
public SCCubeModel GetCubeModelAtAxis(int xIndex, int yIndex) {

      if (xIndex < mWidthNum && yIndex < mHeightNum && xIndex >= 0 && yIndex >= 0) {
        return mCubeIndicator[xIndex, yIndex];
      } else {
        return null;
      }
    }

    public bool DoesGamePassAfterOneMove () {
      return mDoesGamePass;
    }

    /// <summary>
    /// Reads the start and finish cells from the first and last entries of mSuccPathList, so
    /// CalculateSuccPathValueList must have run, with at least one entry. It then starts a
    /// depth-first search from each neighbour the start cell links to.
    /// </summary>
    public void CheckGamePassAfterOneMove () {

      // This single list is shared by every branch of the search and only grows. It acts as both
      // the current path and the set of visited cells.
      var linkedPathList = new List<int> ();

      var startPosition = mSuccPathList.First();
      var finishPosition = mSuccPathList.Last();

      linkedPathList.Add(startPosition);

      var nextLinkedPositionList = getNextLinkPositionList(linkedPathList);

      for(int i = 0 ; i < nextLinkedPositionList.Count ; i++)
      {
        var tailPosition = nextLinkedPositionList[i];
        SearchIteration(finishPosition, tailPosition, linkedPathList);
      }
    }

    /// <summary>
    /// Recursive step of the search. On reaching the finish cell, it stores the shared list as
    /// mSuccPathList, marks the game passed and turns on no-touch on the gaming view, or on the
    /// guiding view during the guide. Otherwise it appends each linked neighbour of the list's last
    /// cell and recurses into it.
    /// </summary>
    private void SearchIteration(
      int finishPosition,
      int tailPosition,
      List<int> newLinkedPathList
    )
    {

      if(finishPosition == tailPosition)
      {
        // The stored list is the same object the search keeps appending to, not a copy.
        mSuccPathList = newLinkedPathList;
        mDoesGamePass = true;

        if(!Singleton<SCGamingManager>.Instance.IsDuringGuide()) {
            GameObject gamingView = GameObject.Find("SlideCarGamingView");
            gamingView.GetComponent<SCGamingView>().ActivateNoTouch(true);
        } else {
            GameObject guidingView = GameObject.Find("SlideCarGuidingView");
            guidingView.GetComponent<SCGuidingView>().ActivateNoTouch(true);
        }
      }
      else
      {
        var nextLinkedPositionList = getNextLinkPositionList(newLinkedPathList);

        if(nextLinkedPositionList.Count > 0)
        {
          for(int i = 0 ; i < nextLinkedPositionList.Count ; i ++) {
            var nextTailPosition = nextLinkedPositionList[i];
            newLinkedPathList.Add(nextTailPosition);
            SearchIteration(
              finishPosition,
              nextTailPosition,
              newLinkedPathList
            );
          }
        }
      }
    }

    /// <summary>
    /// Collects the cells next to the list's last cell that are on the board, not yet in the list,
    /// and pipe-linked to it. Candidates are up (−width), down (+width), left (−1) and right (+1).
    /// A −1 or +1 can wrap to the other edge of the board. With width 6, cell 6 (x 0, y 1) minus 1
    /// is cell 5 (x 5, y 0). That pair shares no row or column, so CheckMoveDirection returns
    /// Invalid and the link test rejects it.
    /// </summary>
    private List<int> getNextLinkPositionList(List<int> linkedPathList)
    {
      var nextLinkedPositionList = new List<int>();
      var tailPosition = linkedPathList.Last();

      var xIndex = tailPosition % mWidthNum;
      var yIndex = tailPosition / mWidthNum;
      var tailCubeModel = this.GetCubeModelAtAxis(xIndex, yIndex);

      var possibleNextLinkPositionList = new List<int>();
      possibleNextLinkPositionList.Add(tailPosition - mWidthNum);
      possibleNextLinkPositionList.Add(tailPosition + mWidthNum);
      possibleNextLinkPositionList.Add(tailPosition - 1);
      possibleNextLinkPositionList.Add(tailPosition + 1);

      for(int i = 0; i < possibleNextLinkPositionList.Count ; i ++)
      {
        var possibleNextLinkPosition = possibleNextLinkPositionList[i];
        // Range check on the flat index only; row wrap-around is filtered later by the direction
        // test.
        if(possibleNextLinkPosition >= 0 &&
          possibleNextLinkPosition <= mWidthNum * mHeightNum - 1 &&
          !linkedPathList.Contains(possibleNextLinkPosition))
        {
          var possibleXIndex = possibleNextLinkPosition % mWidthNum;
          var possibleYIndex = possibleNextLinkPosition / mWidthNum;

          var possibleCubeModel = this.GetCubeModelAtAxis(possibleXIndex, possibleYIndex);

          var linkable = this.DoesCurrentCubeLinkToNext(tailCubeModel, possibleCubeModel);
          if(linkable) {
            nextLinkedPositionList.Add(possibleNextLinkPosition);
          }
        }
      }

      return nextLinkedPositionList;
    }

    /// <summary>
    /// True when the current cell has an opening on the side facing the next cell and the next cell
    /// has an opening on the side facing back. For an upward move, the current cell must be a
    /// start-top, vertical, right-top or left-top pipe, and the next cell a finish-bottom,
    /// vertical, right-bottom or left-bottom pipe. An Invalid direction matches no branch and
    /// returns false.
    /// </summary>
    private bool DoesCurrentCubeLinkToNext(SCCubeModel curCubeModel, SCCubeModel nextCubeModel)
    {
      var moveDir = CheckMoveDirection(curCubeModel, nextCubeModel);
      if(moveDir == FlowMoveDirection.FromBottomToTop)
      {
         if(
           (
             curCubeModel.CubeType == SCCubeType.StartPipeTop ||
             curCubeModel.CubeType == SCCubeType.MovablePipeV ||
             curCubeModel.CubeType == SCCubeType.MovablePipeRightTop ||
             curCubeModel.CubeType == SCCubeType.MovablePipeLeftTop ||
             curCubeModel.CubeType == SCCubeType.FixedPipeV ||
             curCubeModel.CubeType == SCCubeType.FixedPipeRightTop ||
             curCubeModel.CubeType == SCCubeType.FixedPipeLeftTop
            )
            &&
           (
             nextCubeModel.CubeType == SCCubeType.FinishPipeBottom ||
             nextCubeModel.CubeType == SCCubeType.MovablePipeV ||
             nextCubeModel.CubeType == SCCubeType.MovablePipeRightBottom ||
             nextCubeModel.CubeType == SCCubeType.MovablePipeLeftBottom ||
             nextCubeModel.CubeType == SCCubeType.FixedPipeV ||
             nextCubeModel.CubeType == SCCubeType.FixedPipeRightBottom ||
             nextCubeModel.CubeType == SCCubeType.FixedPipeLeftBottom
           )
         )
         {
           return true;
         }
      }
      else if(moveDir == FlowMoveDirection.FromTopToBottom)
      {
        if(
          (
            curCubeModel.CubeType == SCCubeType.StartPipeBottom ||
            curCubeModel.CubeType == SCCubeType.MovablePipeV ||
            curCubeModel.CubeType == SCCubeType.MovablePipeRightBottom ||
            curCubeModel.CubeType == SCCubeType.MovablePipeLeftBottom ||
            curCubeModel.CubeType == SCCubeType.FixedPipeV ||
            curCubeModel.CubeType == SCCubeType.FixedPipeRightBottom ||
            curCubeModel.CubeType == SCCubeType.FixedPipeLeftBottom
          )
          &&
          (
            nextCubeModel.CubeType == SCCubeType.FinishPipeTop ||
            nextCubeModel.CubeType == SCCubeType.MovablePipeV ||
            nextCubeModel.CubeType == SCCubeType.MovablePipeRightTop ||
            nextCubeModel.CubeType == SCCubeType.MovablePipeLeftTop ||
            nextCubeModel.CubeType == SCCubeType.FixedPipeV ||
            nextCubeModel.CubeType == SCCubeType.FixedPipeRightTop ||
            nextCubeModel.CubeType == SCCubeType.FixedPipeLeftTop
          )
        )
        {
          return true;
        }
      }
      else if(moveDir == FlowMoveDirection.FromLeftToRight)
      {
        if(
          (
            curCubeModel.CubeType == SCCubeType.StartPipeRight ||
            curCubeModel.CubeType == SCCubeType.MovablePipeH ||
            curCubeModel.CubeType == SCCubeType.MovablePipeRightTop ||
            curCubeModel.CubeType == SCCubeType.MovablePipeRightBottom ||
            curCubeModel.CubeType == SCCubeType.FixedPipeH ||
            curCubeModel.CubeType == SCCubeType.FixedPipeRightTop ||
            curCubeModel.CubeType == SCCubeType.FixedPipeRightBottom
          )
          &&
          (
            nextCubeModel.CubeType == SCCubeType.FinishPipeLeft ||
            nextCubeModel.CubeType == SCCubeType.MovablePipeH ||
            nextCubeModel.CubeType == SCCubeType.MovablePipeLeftBottom ||
            nextCubeModel.CubeType == SCCubeType.MovablePipeLeftTop ||
            nextCubeModel.CubeType == SCCubeType.FixedPipeH ||
            nextCubeModel.CubeType == SCCubeType.FixedPipeLeftBottom ||
            nextCubeModel.CubeType == SCCubeType.FixedPipeLeftTop
          )
        )
        {
          return true;
        }
      }
      else if(moveDir == FlowMoveDirection.FromRightToLeft)
      {
        if(
          (
            curCubeModel.CubeType == SCCubeType.StartPipeLeft ||
            curCubeModel.CubeType == SCCubeType.MovablePipeH ||
            curCubeModel.CubeType == SCCubeType.MovablePipeLeftTop ||
            curCubeModel.CubeType == SCCubeType.MovablePipeLeftBottom ||
            curCubeModel.CubeType == SCCubeType.FixedPipeH ||
            curCubeModel.CubeType == SCCubeType.FixedPipeLeftTop ||
            curCubeModel.CubeType == SCCubeType.FixedPipeLeftBottom
          )
          &&
          (
            nextCubeModel.CubeType == SCCubeType.FinishPipeRight ||
            nextCubeModel.CubeType == SCCubeType.MovablePipeH ||
            nextCubeModel.CubeType == SCCubeType.MovablePipeRightBottom ||
            nextCubeModel.CubeType == SCCubeType.MovablePipeRightTop ||
            nextCubeModel.CubeType == SCCubeType.FixedPipeH ||
            nextCubeModel.CubeType == SCCubeType.FixedPipeRightBottom ||
            nextCubeModel.CubeType == SCCubeType.FixedPipeRightTop
          )
        )
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Row index y grows downward, so a next cell with smaller y lies above and gives
    /// FromBottomToTop. Cells in the same row or column give a direction even when not adjacent.
    /// Diagonal pairs and the same cell stay Invalid.
    /// </summary>
    private FlowMoveDirection CheckMoveDirection (SCCubeModel curCubeModel, SCCubeModel nextCubeModel) {
      FlowMoveDirection rt = FlowMoveDirection.Invalid;

      if (curCubeModel.xIndex == nextCubeModel.xIndex) {
        if (curCubeModel.yIndex > nextCubeModel.yIndex) {
          rt = FlowMoveDirection.FromBottomToTop;
        } else if (curCubeModel.yIndex < nextCubeModel.yIndex) {
          rt = FlowMoveDirection.FromTopToBottom;
        }
      } else if (curCubeModel.yIndex == nextCubeModel.yIndex) {
        if (curCubeModel.xIndex < nextCubeModel.xIndex) {
          rt = FlowMoveDirection.FromLeftToRight;
        } else if (curCubeModel.xIndex > nextCubeModel.xIndex) {
          rt = FlowMoveDirection.FromRightToLeft;
        }
      }

      return rt;
    }

/// <summary>
/// Attaches the view transform to the model and puts it in the given grid cell. It does not change
/// the model's xIndex or yIndex, and it does not clear any other cell.
/// </summary>
public void SetCubeAtAxis(SCCubeModel cubeModel, int xIndex, int yIndex, Transform transform) {
      
      cubeModel.cubeTransform = transform;

      mCubeIndicator[xIndex, yIndex] = cubeModel;
    }

    /// <summary>
    /// Builds the car's world-space waypoints for one path cell. A turning pipe gets two arc points
    /// and any other pipe its centre. The exit key point on the side facing the next cell is then
    /// added, except for a finish pipe, where the car stops. Each cube view must have children
    /// named KeyPointTop, KeyPointBottom, KeyPointLeft and KeyPointRight, since a missing one fails
    /// the Find chain.
    /// </summary>
    private List<Vector3> DrawMovePathOnCurCube (SCCubeModel curCubeModel, SCCubeModel nextCubeModel) {
      List<Vector3> rt = new List<Vector3> ();

      // 获取cubeTransform
      RectTransform curCubeTransform = curCubeModel.cubeTransform.GetComponent<RectTransform> ();

      // 获取cube中位置信息
      var flowDir = CheckMoveDirection (curCubeModel, nextCubeModel);

      RectTransform topKeyPointTransform = curCubeTransform.Find ("KeyPointTop").GetComponent<RectTransform> ();
      Vector3 topKeyPointPos = topKeyPointTransform.position;

      RectTransform bottomKeyPointTransform = curCubeTransform.Find ("KeyPointBottom").GetComponent<RectTransform> ();
      Vector3 bottomKeyPointPos = bottomKeyPointTransform.position;

      RectTransform leftKeyPointTransform = curCubeTransform.Find ("KeyPointLeft").GetComponent<RectTransform> ();
      Vector3 leftKeyPointPos = leftKeyPointTransform.position;

      RectTransform rightKeyPointTransform = curCubeTransform.Find ("KeyPointRight").GetComponent<RectTransform> ();
      Vector3 rightKeyPointPos = rightKeyPointTransform.position;

      Vector3 centerPos = curCubeTransform.position;

      // The arc points take the place of the centre point, so a corner never adds its centre.
      if (IsCircleMove (curCubeModel)) {
        rt.AddRange (CalculateCircleWaypoints (curCubeModel, nextCubeModel));
      } else {
        rt.Add (centerPos);
      }

      // Checked before the direction lookup result is used, so the last cell's empty placeholder
      // next model never decides an exit point.
      if (IsEndCube (curCubeModel)) {
        return rt;
      }

      if (flowDir == FlowMoveDirection.FromBottomToTop) {
        rt.Add (topKeyPointPos);
      } else if (flowDir == FlowMoveDirection.FromTopToBottom) {
        rt.Add (bottomKeyPointPos);
      } else if (flowDir == FlowMoveDirection.FromLeftToRight) {
        rt.Add (rightKeyPointPos);
      } else if (flowDir == FlowMoveDirection.FromRightToLeft) {
        rt.Add (leftKeyPointPos);
      }

      return rt;

    }

    private bool IsEndCube (SCCubeModel curCubeModel) {
      if (curCubeModel.CubeType == SCCubeType.FinishPipeTop ||
        curCubeModel.CubeType == SCCubeType.FinishPipeRight ||
        curCubeModel.CubeType == SCCubeType.FinishPipeBottom ||
        curCubeModel.CubeType == SCCubeType.FinishPipeLeft
      ) {
        return true;
      }
      return false;
    }

    private bool IsCircleMove (SCCubeModel curCubeModel) {
      if (curCubeModel.CubeType == SCCubeType.MovablePipeRightTop ||
        curCubeModel.CubeType == SCCubeType.FixedPipeRightTop ||
        curCubeModel.CubeType == SCCubeType.MovablePipeLeftTop ||
        curCubeModel.CubeType == SCCubeType.FixedPipeLeftTop ||
        curCubeModel.CubeType == SCCubeType.MovablePipeLeftBottom ||
        curCubeModel.CubeType == SCCubeType.FixedPipeLeftBottom ||
        curCubeModel.CubeType == SCCubeType.MovablePipeRightBottom ||
        curCubeModel.CubeType == SCCubeType.FixedPipeRightBottom
      ) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Places two points on a quarter circle of radius half the cell width, centred on the cell
    /// corner chosen by deltaX and deltaY. Each point is the cell centre + delta × (r − r·sin θ, r
    /// − r·cos θ) × scale. With r = 50, θ = 30 gives an offset of (25, 6.7) and 90 − 30 = 60 gives
    /// (6.7, 25). A horizontal move starts from θ = 60, so the same two points come out in reverse
    /// order.
    /// </summary>
    private List<Vector3> CalculateCircleWaypoints (SCCubeModel curCubeModel, SCCubeModel nextCubeModel) {
      List<Vector3> rt = new List<Vector3> ();

      RectTransform curCubeTransform = curCubeModel.cubeTransform.GetComponent<RectTransform> ();

      bool isHorizontalMove = curCubeModel.yIndex == nextCubeModel.yIndex;

      // sizeDelta is in local units, so the radius is scaled by the top view root's x scale to
      // match the world positions of the transforms.
      float scaleFactor = WindowManagerV2.GetTopView((int)WindowLayerV2.Window).View.transform.root.localScale.x;
      float moveRadius = curCubeTransform.GetComponent<RectTransform> ().sizeDelta.x * 0.5f;

      // 转过的度数
      float moveDegree = isHorizontalMove ? 60 : 30;

      // 圆心相对坐标系方向
      float deltaX = 1.0f;
      float deltaY = 1.0f;

      if (curCubeModel.CubeType == SCCubeType.MovablePipeRightTop || curCubeModel.CubeType == SCCubeType.FixedPipeRightTop) {
        deltaX = 1;
        deltaY = 1;
      } else if (curCubeModel.CubeType == SCCubeType.MovablePipeLeftTop || curCubeModel.CubeType == SCCubeType.FixedPipeLeftTop) {
        deltaX = -1;
        deltaY = 1;
      } else if (curCubeModel.CubeType == SCCubeType.MovablePipeLeftBottom || curCubeModel.CubeType == SCCubeType.FixedPipeLeftBottom) {
        deltaX = -1;
        deltaY = -1;
      } else if (curCubeModel.CubeType == SCCubeType.MovablePipeRightBottom || curCubeModel.CubeType == SCCubeType.FixedPipeRightBottom) {
        deltaX = 1;
        deltaY = -1;
      }

      float waypointX = curCubeTransform.position.x + (deltaX * (moveRadius - Mathf.Sin (DegreeToRadian (moveDegree)) * moveRadius) * scaleFactor);
      float waypointY = curCubeTransform.position.y + (deltaY * (moveRadius - Mathf.Cos (DegreeToRadian (moveDegree)) * moveRadius) * scaleFactor);

      rt.Add (
        new Vector2 (waypointX, waypointY)
      );

      float waypointX2 = curCubeTransform.position.x + (deltaX * (moveRadius - Mathf.Sin (DegreeToRadian (90 - moveDegree)) * moveRadius) * scaleFactor);
      float waypointY2 = curCubeTransform.position.y + (deltaY * (moveRadius - Mathf.Cos (DegreeToRadian (90 - moveDegree)) * moveRadius) * scaleFactor);

      rt.Add (
        new Vector2 (waypointX2, waypointY2)
      );

      return rt;

    }

    /// <summary>
    /// Converts degrees to radians; for example 90 becomes π/2.
    /// </summary>
    private float DegreeToRadian (float degree) {
      return degree / 180 * Mathf.PI;
    }

/// <summary>
/// Lights the path one cell at a time and then starts the car. Straight, start and finish pipes use
/// a horizontal fill, and corners use a Radial90 fill from the top-right. The origin and clockwise
/// flag are chosen from the direction to the next cell, and each cell's fillAmount tweens to 1 over
/// 0.06 s.
/// </summary>
public void DoSuccessMove(float delayTime, Action OnCompleteAction = null) {

      float singleFillTime = 0.06f;

      for (int i = 0; i < mSuccPathList.Count; i++) {
        int index = mSuccPathList[i];

        int xIndex = index % mWidthNum;
        int yIndex = index / mWidthNum;

        SCCubeModel curCubeModel = GetCubeModelAtAxis (xIndex, yIndex);
        SCCubeType curCubeType = curCubeModel.CubeType;

        Image.FillMethod fillMethod = Image.FillMethod.Horizontal;
        int fillOrigin = 0;
        bool fillClockwise = true;

        if (curCubeType == SCCubeType.StartPipeTop || curCubeType == SCCubeType.StartPipeBottom ||
          curCubeType == SCCubeType.StartPipeLeft || curCubeType == SCCubeType.StartPipeRight ||
          curCubeType == SCCubeType.FinishPipeTop || curCubeType == SCCubeType.FinishPipeBottom ||
          curCubeType == SCCubeType.FinishPipeLeft || curCubeType == SCCubeType.FinishPipeRight ||
          curCubeType == SCCubeType.FixedPipeV ||
          curCubeType == SCCubeType.FixedPipeH ||
          curCubeType == SCCubeType.MovablePipeV ||
          curCubeType == SCCubeType.MovablePipeH
        ) {
          fillMethod = Image.FillMethod.Horizontal;
          fillOrigin = 0;
        } else if (curCubeType == SCCubeType.MovablePipeLeftTop ||
          curCubeType == SCCubeType.MovablePipeLeftBottom ||
          curCubeType == SCCubeType.MovablePipeRightTop ||
          curCubeType == SCCubeType.MovablePipeRightBottom ||
          curCubeType == SCCubeType.FixedPipeLeftTop ||
          curCubeType == SCCubeType.FixedPipeLeftBottom ||
          curCubeType == SCCubeType.FixedPipeRightTop ||
          curCubeType == SCCubeType.FixedPipeRightBottom
        ) {
          fillMethod = Image.FillMethod.Radial90;
          fillOrigin = (int) Image.Origin90.TopRight;
        }

        SCCubeModel nextCubeModel = new SCCubeModel ();

        // The last cell has no next cell, so it keeps its default origin and clockwise values and
        // then gets the end-cell override below.
        if (i < mSuccPathList.Count - 1) {
          int nextIndex = mSuccPathList[i + 1];

          xIndex = nextIndex % mWidthNum;
          yIndex = nextIndex / mWidthNum;

          nextCubeModel = GetCubeModelAtAxis (xIndex, yIndex);

          FlowMoveDirection moveDir = CheckMoveDirection (curCubeModel, nextCubeModel);

          // Vertical moves reuse the horizontal origins: up maps to Left and down maps to Right,
          // the same as left-to-right and right-to-left.
          if (fillMethod == Image.FillMethod.Horizontal) {
            if (moveDir == FlowMoveDirection.FromBottomToTop) {
              fillOrigin = (int) Image.OriginHorizontal.Left;
            } else if (moveDir == FlowMoveDirection.FromTopToBottom) {
              fillOrigin = (int) Image.OriginHorizontal.Right;
            } else if (moveDir == FlowMoveDirection.FromLeftToRight) {
              fillOrigin = (int) Image.OriginHorizontal.Left;
            } else if (moveDir == FlowMoveDirection.FromRightToLeft) {
              fillOrigin = (int) Image.OriginHorizontal.Right;
            }
          } else if (fillMethod == Image.FillMethod.Radial90) {
            if (moveDir == FlowMoveDirection.FromTopToBottom) {
              if (curCubeType == SCCubeType.MovablePipeRightBottom || curCubeType == SCCubeType.FixedPipeRightBottom) {
                fillClockwise = false;
              } else if (curCubeType == SCCubeType.MovablePipeLeftBottom || curCubeType == SCCubeType.FixedPipeLeftBottom) {
                fillClockwise = true;
              }
            } else if (moveDir == FlowMoveDirection.FromBottomToTop) {
              if (curCubeType == SCCubeType.MovablePipeRightTop || curCubeType == SCCubeType.FixedPipeRightTop) {
                fillClockwise = true;
              } else if (curCubeType == SCCubeType.MovablePipeLeftTop || curCubeType == SCCubeType.FixedPipeLeftTop) {
                fillClockwise = false;
              }
            } else if (moveDir == FlowMoveDirection.FromLeftToRight) {
              if (curCubeType == SCCubeType.MovablePipeRightBottom || curCubeType == SCCubeType.FixedPipeRightBottom) {
                fillClockwise = true;
              } else if (curCubeType == SCCubeType.MovablePipeRightTop || curCubeType == SCCubeType.FixedPipeRightTop) {
                fillClockwise = false;
              }
            } else if (moveDir == FlowMoveDirection.FromRightToLeft) {
              if (curCubeType == SCCubeType.MovablePipeLeftBottom || curCubeType == SCCubeType.FixedPipeLeftBottom) {
                fillClockwise = false;
              } else if (curCubeType == SCCubeType.MovablePipeLeftTop || curCubeType == SCCubeType.FixedPipeLeftTop) {
                fillClockwise = true;
              }
            }
          }
        }
        
        // The first cell always fills from origin 0 and the last from origin 1, whatever the
        // direction. With a single-cell path, the first-cell rule wins.
        if(i == 0)
        {
          fillOrigin = 0;
        }
        else if(mSuccPathList.Count - 1 == i)
        {
          fillOrigin = 1;
        }

        curCubeModel.cubeTransform.Find ("LightPipeImage").GetComponent<Image> ().fillMethod = fillMethod;
        curCubeModel.cubeTransform.Find ("LightPipeImage").GetComponent<Image> ().fillOrigin = fillOrigin;
        if (fillMethod == Image.FillMethod.Radial90) {
          curCubeModel.cubeTransform.Find ("LightPipeImage").GetComponent<Image> ().fillClockwise = fillClockwise;
        }

        // Each cell starts filling after the one before it (delay = delayTime + 0.06 × i), so the
        // light runs along the path. With 10 cells and no delay it finishes at about 0.6 s.
        curCubeModel.cubeTransform.Find ("LightPipeImage").GetComponent<Image> ().DOFillAmount (1, singleFillTime).SetDelay (delayTime + singleFillTime * i).SetEase (Ease.Linear);

      }
      // The car waits 0.2 s after the whole fill before it starts. For example, a 10-cell path
      // with no delay gives a delay of 0.2 + 0.06 × 10 = 0.8 s.
      DoCarMoveFromStartToFinishLine(delayTime + 0.2f + singleFillTime * mSuccPathList.Count, OnCompleteAction);
    }

    /// <summary>
    /// Computes every waypoint right away from the current transform positions, then starts the car
    /// after the delay. The tween lasts 0.25 s per path cell, so a 10-cell path takes 2.5 s. When
    /// the path ends, it opens the clearance view 0.5 s later unless it is already open, stops the
    /// car animation and runs the caller's callback.
    /// </summary>
    private void DoCarMoveFromStartToFinishLine(float delayTime, Action OnCompleteAction=null) {

      List<Vector3> movePath = new List<Vector3> ();

      // 将路径上的点转换为具体的坐标点
      for (int i = 0; i < mSuccPathList.Count; i++) {
        int index = mSuccPathList[i];

        int xIndex = index % mWidthNum;
        int yIndex = index / mWidthNum;

        SCCubeModel curCubeModel = GetCubeModelAtAxis (xIndex, yIndex);

        // Placeholder for the last cell; DrawMovePathOnCurCube returns early for a finish pipe
        // before its direction matters.
        SCCubeModel nextCubeModel = new SCCubeModel ();
        if (i < mSuccPathList.Count - 1) {
          int nextIndex = mSuccPathList[i + 1];

          xIndex = nextIndex % mWidthNum;
          yIndex = nextIndex / mWidthNum;

          nextCubeModel = GetCubeModelAtAxis (xIndex, yIndex);
        }

        List<Vector3> waypoints = DrawMovePathOnCurCube (curCubeModel, nextCubeModel);

        movePath.AddRange (waypoints);
      }

      MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke (() => {

      // 按照坐标点移动小车
      float totalTime = 0.25f * mSuccPathList.Count;
      // Catmull-Rom through the waypoints in the 2D top-down mode. The small look-ahead keeps the
      // car turned along the path as it moves.
      TargetCar.transform.DOPath (movePath.ToArray (), totalTime, PathType.CatmullRom, PathMode.TopDown2D, 5, Color.red).SetLookAt (0.01f, Vector3.forward, Vector3.down).SetEase (Ease.Linear)
        .OnComplete (delegate {
          if (!mWillShowClearance) {
            mWillShowClearance = true;
            this.GamePassAction (0.5f);
          }
          
          TargetCar.transform.GetComponent<SCCarMovement>().EndMovementAnimation();
          if (OnCompleteAction != null) {
            OnCompleteAction ();
          }
        });

        TargetCar.transform.GetComponent<SCCarMovement>().StartMovementAnimation(mSuccPathList);
      }, delayTime);
      
      
      // Runs as soon as the move is scheduled, not when the car arrives.
      ResetHintDataAfterLevelPassed ();
    }

    /// <summary>
    /// Reports the hint usage of the finished level; it is skipped during the guide, where no
    /// gaming view is looked up.
    /// </summary>
    private void ResetHintDataAfterLevelPassed() {

      if(!Singleton<SCGamingManager>.Instance.IsDuringGuide()) {
        GameObject gameview = GameObject.Find ("SlideCarGamingView");
        SCGamingView gameviewScript = gameview.transform.GetComponent<SCGamingView> ();

        Singleton<HintDataManager>.Instance.GameDidPass(gameviewScript.GetHintUsageModel ());
      }
    }

    /// <summary>
    /// Opens the clearance view after the delay. For a daily puzzle, it fires the daily callback,
    /// bumps the daily progress, fills in the daily clearance view and logs the play. Otherwise, it
    /// records the level as played (except in the guide) and shows the normal clearance view. The
    /// car animation is ended at once, before the delay.
    /// </summary>
    private void GamePassAction (float delayTime) {

      MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke (() => {
        if (isDailyPuzzle) {
          DailyPuzzlePassedAction.Invoke();
          
          DailyPuzzleClearanceView clearanceScript = WindowManagerV2.ShowView ("SlideCarGameDailyPuzzleClearanceView", (int)WindowLayerV2.Window, false, true, true, 0).GetComponent<DailyPuzzleClearanceView> ();
          clearanceScript.gameObject.SetActive (true);
          clearanceScript.GameSelection = SlideCarGameProgressManager.Instance;
          clearanceScript.from="daily_slidercar";
          clearanceScript.NextGameAction = PrepareNextDailyPuzzleLevel;
          SliderCarlevelconfig item = Singleton<DailyChallengesManager>.Instance.CurSliderCar;
          
          // The daily index is shown as 1-based.
          int gameIdx= 1+SlideCarGameProgressManager.Instance.GameGlobalIndex (item.chapter, item.stage, item.game);
          clearanceScript.GameGlobalIndex=gameIdx;
          // Progress is increased before it is read, so the view and the log both get the count
          // that includes this puzzle.
          Singleton<DailyChallengesManager>.Instance.addSliderCargameProgress();
          clearanceScript.CurGameProgress=Singleton<DailyChallengesManager>.Instance.SliderCarProgress;
          int level = Singleton<DailyChallengesManager>.Instance.curDailyChallengeIndex+1;
          int sub_level=Singleton<DailyChallengesManager>.Instance.SliderCarProgress;
          Singleton<EventLogger>.Instance.LogEvent("play_daily_puzzle", "game_info", level.ToString()+"_slider_car_"+sub_level.ToString(), null);
          
        } else {
          int gameIdx = SlideCarGameProgressManager.Instance.GameGlobalIndex (currentGameInfo.Chapter, currentGameInfo.Stage, currentGameInfo.Game);
          // The played state is read before DidPlay below marks the game, so
          // IsFirstFinishThisGameLevel reflects the state before this pass.
          bool gamePlayed = SlideCarGameProgressManager.Instance.GameState (currentGameInfo.Chapter, currentGameInfo.Stage, currentGameInfo.Game) == GameCompleteState.played;

          if (!IsDuringGuide ()) {
            SlideCarGameProgressManager.Instance.DidPlay (currentGameInfo.Chapter, currentGameInfo.Stage, currentGameInfo.Game);
            Singleton<EventLogger>.Instance.LogPlayGame ("sysavo");
          } else {
            // During the guide, progress is not recorded and the clearance view gets −1 as the
            // game index.
            gameIdx = -1;
          }

          GameObject clearanceView = WindowManagerV2.ShowView (Config.ViewName.SlideCarGameClearanceView.ToString(), (int)WindowLayerV2.Window, false, true, true, 0);
          clearanceView.SetActive (true);
          SlideCarGameClearance clearanceScript = clearanceView.GetComponent<SlideCarGameClearance> ();

          clearanceScript.IsFirstFinishThisGameLevel = !gamePlayed;

          clearanceScript.GameSelection = SlideCarGameProgressManager.Instance;
          clearanceScript.GameGlobalIndex = gameIdx;
          clearanceScript.NextGameAction = handleClearanceNextGameClick;
        }
      },
      delayTime);

      TargetCar.transform.GetComponent<SCCarMovement>().EndMovementAnimation();
    }

    /// <summary>
    /// Lets the player jump straight to the clearance view after a pass. Setting the flag first
    /// makes the car's later path completion skip opening a second view.
    /// </summary>
    public void SkipSuccessAnimation () {
      if (DoesGamePassAfterOneMove () && !mWillShowClearance) {
        mWillShowClearance = true;
        GamePassAction (0);
      }
    }
    /// <summary>
    /// Runs from the daily clearance view's next button. Once daily progress reaches 3, it closes
    /// the window and reports the challenge as passed. Otherwise, it loads the current daily puzzle
    /// and logs its start with a 1-based index.
    /// </summary>
    private void PrepareNextDailyPuzzleLevel(bool skipads) {
      if (Singleton<DailyChallengesManager>.Instance.SliderCarProgress>=3) {
        WindowManagerV2.CloseView((int)WindowLayerV2.Window);
        Singleton<DailyChallengesManager>.Instance.ChallengePassedAction(UserCoinManager.GameTypeForCoin.SliderCar);
      } else {
        SliderCarlevelconfig item = Singleton<DailyChallengesManager>.Instance.CurSliderCar;
        GameSelectionInfo nextGameInfo = new GameSelectionInfo();
        nextGameInfo.Chapter=item.chapter;
        nextGameInfo.Stage=item.stage;
        nextGameInfo.Game=item.game;
        mloadNextDailyPuzzleLevel(nextGameInfo);
        int gameIndex = SlideCarGameProgressManager.Instance.GameGlobalIndex(item.chapter, item.stage, item.game)+1;
        CarPuzzlesBehaviorEventsHelper.LogStartLevelGame("slider_car", "clear_page", gameIndex, "daily_puzzle", InstanceHolder.CoinManager.Coins);
      }
    }

    /// <summary>
    /// Runs from the normal clearance view's next button. In the guide, it reopens the gaming view
    /// on the lowest unplayed game and marks the guide finished. Otherwise, an ad is shown only if
    /// the caller did not ask to skip ads, the player is not VIP, the after-game ad control allows
    /// it, and the interstitial privilege does not exempt the player. The next level loads after
    /// the ad callback returns, whether or not the ad showed.
    /// </summary>
    private void handleClearanceNextGameClick (bool skipsAdsShow) {
      if (Singleton<SCGamingManager>.Instance.IsDuringGuide ()) {
        var gameInfo = SlideCarGameProgressManager.Instance.MinPlayableButNotPlayedGame ();
        Singleton<SCGamingManager>.Instance.currentGameInfo = gameInfo;
        WindowManagerV2.CloseView ((int)WindowLayerV2.Window);
        WindowManagerV2.ShowView (Config.ViewName.SlideCarGamingView.ToString(), (int)WindowLayerV2.Window, true, true, true, 0);
        int gameIndex = SlideCarGameProgressManager.Instance.GameGlobalIndex(gameInfo.Chapter, gameInfo.Stage, gameInfo.Game);
        CarPuzzlesBehaviorEventsHelper.LogStartLevelGame ("sysavo", "home_page", gameIndex, "main_game", InstanceHolder.CoinManager.Coins);
        CarPuzzlesBehaviorEventsHelper.LogClickHomePage ("sysavo");
        Singleton<SCGamingManager>.Instance.FinishGuide ();
      } else {
        bool shouldShowAd = !skipsAdsShow && !MonoSingleton<PurchaseManager>.Instance.Is_Vip && AfterFinishGameAdControl.CanShowAdAfterFinishGame() && !Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.ShouldBeFreeOfAds();
        if(shouldShowAd) {
          // Input on the gaming view is turned off while the ad is up, so the board cannot be
          // touched behind it.
          var gameviewGraphicRaycaster = GetGameViewGraphicRaycaster();
          if(gameviewGraphicRaycaster != null) {
            gameviewGraphicRaycaster.enabled = false;
          }
          int gameIndex = SlideCarGameProgressManager.Instance.GameGlobalIndex(currentGameInfo.Chapter, currentGameInfo.Stage, currentGameInfo.Game);
          // Real time is used so the interstitial duration logged below counts whole seconds that
          // passed even if game time is scaled.
          float startTime = Time.realtimeSinceStartup;
          Singleton<GiftAdsShow.GiftAdsShowManager>.Instance.ShowAdAfterFinishStage("slide_car_finish_stage", gameIndex, completion => {
            if(completion.showSuccess) {
              AfterFinishGameAdControl.DidShowAdAfterFinishGameSuccessfully();
            }
            if(completion.showSuccess && completion.adType == GiftAdsShow.AdCompletionInfo.AdTypeInterstitial) {
              Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.MarkImpressionOfInterstitials();
              CarPuzzlesBehaviorEventsHelper.LogShowInterstitial("clear_level", completion.adPlatform, completion.placementId);
              CarPuzzlesBehaviorEventsHelper.LogCompleteInterstitial(completion.placementId, completion.adPlatform, (int)(Time.realtimeSinceStartup - startTime));
            } else if(completion.showSuccess && completion.adType == GiftAdsShow.AdCompletionInfo.AdTypeVideo) {
              CarPuzzlesBehaviorEventsHelper.LogShowVideo("clear_level", completion.adPlatform, completion.placementId, completion.showSuccess);
              CarPuzzlesBehaviorEventsHelper.LogCompleteVideo(completion.placementId, completion.adPlatform, completion.hasReward);
            }
            mLoadNextLevelGame();
            CarPuzzlesBehaviorEventsHelper.LogShouldShowAds(shouldShowAd, completion.adType, completion.showSuccess);
          });
        } else {
          mLoadNextLevelGame();
          CarPuzzlesBehaviorEventsHelper.LogShouldShowAds(shouldShowAd, "unknown", true);
        }
      }
    }

    private GraphicRaycaster GetGameViewGraphicRaycaster() {
      var gamingView = GameObject.Find("SlideCarGamingView");
      if(gamingView != null) {
        return gamingView.GetComponent<GraphicRaycaster>();
      }
      return null;
    }

    /// <summary>
    /// Switches to the given daily puzzle: the game info is assigned first, then the view is
    /// reinitialised and the entry and start are recorded for that game.
    /// </summary>
    private void mloadNextDailyPuzzleLevel(GameSelectionInfo nextGameInfo)  {
      currentGameInfo = nextGameInfo;
      GameObject gameview = GameObject.Find("SlideCarGamingView");
      SCGamingView gameviewScript = gameview.transform.GetComponent<SCGamingView>();
      gameviewScript.InitGame();
      SCGamePlayInfos.EnterGame(currentGameInfo.Chapter, currentGameInfo.Stage, currentGameInfo.Game);
      SCGamePlayInfos.RecordGameStart(currentGameInfo.Chapter, currentGameInfo.Stage, currentGameInfo.Game);
    }
    /// <summary>
    /// Same sequence as the daily loader, with the next game taken from the progress manager after
    /// the current one.
    /// </summary>
    private void mLoadNextLevelGame()  {
      GameSelectionInfo nextGameInfo = SlideCarGameProgressManager.Instance.
      NextGameInfo(currentGameInfo.Chapter, currentGameInfo.Stage, currentGameInfo.Game);
      currentGameInfo = nextGameInfo;
      GameObject gameview = GameObject.Find("SlideCarGamingView");
      SCGamingView gameviewScript = gameview.transform.GetComponent<SCGamingView>();
      gameviewScript.InitGame();
      SCGamePlayInfos.EnterGame(currentGameInfo.Chapter, currentGameInfo.Stage, currentGameInfo.Game);
      SCGamePlayInfos.RecordGameStart(currentGameInfo.Chapter, currentGameInfo.Stage, currentGameInfo.Game);
    }

/// <summary>
/// Walks from the cube toward index 0 along the chosen axis and returns the farthest cell it can
/// slide to before hitting a non-blank cell. For example, at x = 4 with x = 3 and 2 blank and x = 1
/// a pipe, it stops at 2. If only blanks lie up to the edge, it returns 0. Every grid cell must
/// hold a model, as the loop reads CubeType without a null check.
/// </summary>
public int CalculateMinIndex(SCCubeModel cubeModel, CubeMoveAxis moveAxis) {
      int xIndex = cubeModel.xIndex;
      int yIndex = cubeModel.yIndex;

      int minIndex = 0;
      if (moveAxis == CubeMoveAxis.Horizontal) {
        int i = 0;
        for (i = xIndex; i >= 0; i--) {
          minIndex = i;
          if (i > 0 && mCubeIndicator[i - 1, yIndex].CubeType != SCCubeType.Blank) {
            break;
          }
        }
      } else {
        int j = 0;
        for (j = yIndex; j >= 0; j--) {
          minIndex = j;
          if (j > 0 && mCubeIndicator[xIndex, j - 1].CubeType != SCCubeType.Blank) {
            break;
          }
        }
      }
      return minIndex;
    }

    /// <summary>
    /// Mirror of CalculateMinIndex toward the far edge. With width 6, a cube at x = 1 and blanks at
    /// x = 2 to 5 gives 5. A non-blank neighbour right next to it gives the cube's own index.
    /// </summary>
    public int CalculateMaxIndex(SCCubeModel cubeModel, CubeMoveAxis moveAxis) {
      int xIndex = cubeModel.xIndex;
      int yIndex = cubeModel.yIndex;

      int maxIndex = 0;
      if (moveAxis == CubeMoveAxis.Horizontal) {
        int i = 0;
        for (i = xIndex; i < mWidthNum; i++) {
          maxIndex = i;
          if (i < mWidthNum - 1 && mCubeIndicator[i + 1, yIndex].CubeType != SCCubeType.Blank) {
            break;
          }
        }
      } else {
        int j = 0;
        for (j = yIndex; j < mHeightNum; j++) {
          maxIndex = j;
          if (j < mHeightNum - 1 && mCubeIndicator[xIndex, j + 1].CubeType != SCCubeType.Blank) {
            break;
          }
        }
      }
      return maxIndex;
    }

    /// <summary>
    /// The guide is due whenever the stored flag is missing or empty; FinishGuide writes a
    /// non-empty value, which ends it for good.
    /// </summary>
    public bool ShouldShowGuide () {
      string curGuideStatus = PlayerPrefs.GetString ("LetMeOutGuide", string.Empty);
      return curGuideStatus.Length == 0;
    }

    public void EnterGuide () {
      mDuringGuide = true;
    }

    public void FinishGuide () {
      mDuringGuide = false;
      PlayerPrefs.SetString ("LetMeOutGuide", "Completed");
      PlayerPrefs.Save ();
    }

    public bool IsDuringGuide () {
      return mDuringGuide;
    }

    #endregion

    #region 排版算法

    /// <summary>
    /// Checks that each path cell currently holds its expected value, and disables dragging once
    /// all match. A cell whose value lies between FixedPipeV and FixedPipeLeftTop matches when its
    /// value minus 7 equals the expected value. For example, an expected 10 matches such a cell
    /// holding 17.
    /// </summary>
    public bool DoesMatchSuccPath () {
      for (int i = 0; i < mSuccPathList.Count; i++) {
        int index = mSuccPathList[i];

        int xIndex = index % mWidthNum;
        int yIndex = index / mWidthNum;

        SCCubeModel curCubeModel = GetCubeModelAtAxis (xIndex, yIndex);

        int value = mSuccPathValueList[i];

        if (curCubeModel.CubeValue >= (int)SCCubeType.FixedPipeV && curCubeModel.CubeValue <= (int)SCCubeType.FixedPipeLeftTop) {

          // 替换 16，17，18，19，20，21
          if (value != curCubeModel.CubeValue - 7) {
            return false;
          }

        } else {
          if (value != curCubeModel.CubeValue) {
            return false;
          }
        }
      }

      CanFingerDrag = false;

      return true;
    }

    /// <summary>
    /// Turns the index path into the pipe value each cell needs. The path must have at least two
    /// entries, because the first and second, and the last and second-to-last, are always read. The
    /// start and finish pipes face their neighbour, and each middle cell is classed by the signed
    /// differences to its neighbours.
    /// </summary>
    public void CalculateSuccPathValueList (List<int> succPathList) {

      mSuccPathList = succPathList;

      mSuccPathValueList.Clear ();
      int count = mSuccPathList.Count ();

      // 链表中第一个
      int transValue = 0;
      int firstValue = mSuccPathList[0];
      int secondValue = mSuccPathList[1];
      int diff = firstValue - secondValue;
      // A difference of ±width means the neighbour is in the same column. A positive diff means
      // the second cell is above the first, so the start opens upward.
      if (mWidthNum == Math.Abs (diff)) {
        transValue = diff > 0 ? (int)SCCubeType.StartPipeTop : (int)SCCubeType.StartPipeBottom;
      } else {
        transValue = diff > 0 ? (int)SCCubeType.StartPipeLeft : (int)SCCubeType.StartPipeRight;
      }
      mSuccPathValueList.Add (transValue);

      int preValue = 0;
      int curValue = 0;
      int nextValue = 0;
      int diffPre = 0;
      int diffNext = 0;

      // diffPre = cur − pre and diffNext = cur − next, so +1 means a neighbour on the left and
      // +width means one above. Both positive means left and above (LeftTop). Both negative means
      // right and below (RightBottom). A maximum of 1 means left plus below, and a maximum of
      // width means above plus right. With width 5, the path 7, 8, 13 gives diffPre = 1 and
      // diffNext = −5 at cell 8, so it becomes LeftBottom.
      for (int i = 1; i < count - 1; i++) {
        preValue = mSuccPathList[i - 1];
        curValue = mSuccPathList[i];
        nextValue = mSuccPathList[i + 1];

        diffPre = curValue - preValue;
        diffNext = curValue - nextValue;

        if (mWidthNum == Math.Abs (diffPre) && mWidthNum == Math.Abs (diffNext)) {
          transValue = (int)SCCubeType.MovablePipeV;
        } else if (Math.Abs (diffPre) == 1 && Math.Abs (diffNext) == 1) {
          transValue = (int)SCCubeType.MovablePipeH;
        } else if (diffPre > 0 && diffNext > 0) {
          transValue = (int)SCCubeType.MovablePipeLeftTop;
        } else if (diffPre < 0 && diffNext < 0) {
          transValue = (int)SCCubeType.MovablePipeRightBottom;
        } else if (Math.Max (diffPre, diffNext) == 1) {
          transValue = (int)SCCubeType.MovablePipeLeftBottom;
        } else if (mWidthNum == Math.Max (diffPre, diffNext)) {
          transValue = (int)SCCubeType.MovablePipeRightTop;
        }

        // If no branch matches, the value from the previous cell is reused.
        mSuccPathValueList.Add (transValue);
      }

      int lastValue = mSuccPathList[count - 1];
      int lastButValue = mSuccPathList[count - 2];
      // A positive diffLast means the finish is below or to the right of the previous cell, so its
      // opening faces up or left. With width 5, 8 then 13 gives diffLast = 5, which is
      // FinishPipeTop.
      int diffLast = lastValue - lastButValue;
      if (mWidthNum == Math.Abs (diffLast)) {
        transValue = diffLast > 0 ? (int)SCCubeType.FinishPipeTop : (int)SCCubeType.FinishPipeBottom;
      } else {
        transValue = diffLast > 0 ? (int)SCCubeType.FinishPipeLeft : (int)SCCubeType.FinishPipeRight;
      }
      mSuccPathValueList.Add (transValue);
    }

    #endregion
  }
}
