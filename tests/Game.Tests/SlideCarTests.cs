using System;
using System.Collections.Generic;
using System.Reflection;
using SlideCarGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Finger;

/// <summary>
/// Slide Car: the guide from the home screen, and the rules of a level (pass check, slide limits,
/// undo/redo, reset, hint) on levels the tests build, since the shipped level file is encrypted.
/// </summary>
public class SlideCarTests
{
    /// <summary>
    /// 4 x 4: start (0,0) facing right, finish (2,0) open to the left, one movable straight pipe
    /// (cube 5) at (1,1); fixed blocks at (3,0), (3,1), (0,2) and (1,3).
    /// </summary>
    private static SCGameDataConfig TestLevel()
    {
        // Cells run row by row, with index = y * 4 + x, so (1,1) is 5 and (3,1) is 7. succPath {0,
        // 1, 2} is the top row, so a pass needs the pipe at (1,0). The level has seven non-blank
        // cells.
        return new SCGameDataConfig()
        {
            data = new List<int>() { 2, 0, 8, 15, 0, 10, 0, 15, 15, 0, 0, 0, 0, 15, 0, 0 },
            succPath = new List<int>() { 0, 1, 2 },
            widthNum = 4,
            heightNum = 4,
        };
    }

    /// <summary>
    /// Stands in for the decoded line of the level file: the level goes into the data manager's
    /// cache, where GetPuzzleModel finds it before reading the file.
    /// </summary>
    private static void GiveLevel(int puzzleIndex, SCGameDataConfig config)
    {
        // This reads a private field by name; renaming the field makes GetField return null and
        // this line throw.
        FieldInfo cache = typeof(SCGameDataManager).GetField("puzzleDataCache", BindingFlags.Instance | BindingFlags.NonPublic);
        ((Dictionary<int, SCGameDataConfig>)cache.GetValue(Singleton<SCGameDataManager>.Instance))[puzzleIndex] = config;
    }

    private static GameObject OpenTestLevel(int puzzleIndex = 1, string viewName = "SlideCarGamingView")
    {
        // This marks the guide as done, which is also the state the guide's Next leaves behind.
        PlayerPrefs.SetString("LetMeOutGuide", "Completed");
        GameSetup.SetUpShared();
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PreloadAndroidNativeSound();
        Player.Frames(1);
        // The level is given after the shared setup creates the managers and before the view
        // opens, because the view loads its level as it opens.
        GiveLevel(puzzleIndex, TestLevel());
        GameObject view = WindowManagerV2.ShowView(viewName);
        Player.Frames(30);
        return view;
    }

    private static SCCubeModel Cube(int id)
    {
        return Singleton<SCGamingManager>.Instance.GetCubeModelByCubeID(id);
    }

    /// <summary>
    /// A finger on the cube's centre moved by (dx, dy) in four steps, as the event system sends it.
    /// </summary>
    private static void Drag(int cubeID, float dx, float dy)
    {
        GameObject cube = Cube(cubeID).cubeTransform.gameObject;
        // The cube's world position is used as the pointer's screen position. dx and dy are in the
        // same units as CubeWidth.
        Vector2 from = cube.transform.position;
        Vector2 to = from + new Vector2(dx, dy);
        // The order is the event system's: pointer down, begin drag, four drag steps, end drag,
        // then pointer up.
        ExecuteEvents.Execute(cube, new PointerEventData(EventSystem.current) { position = from }, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(cube, new PointerEventData(EventSystem.current) { position = from }, ExecuteEvents.beginDragHandler);
        for (int i = 1; i <= 4; i++)
        {
            ExecuteEvents.Execute(cube, new PointerEventData(EventSystem.current) { position = from + (to - from) * (i / 4f) }, ExecuteEvents.dragHandler);
        }
        ExecuteEvents.Execute(cube, new PointerEventData(EventSystem.current) { position = to }, ExecuteEvents.endDragHandler);
        ExecuteEvents.Execute(cube, new PointerEventData(EventSystem.current) { position = to }, ExecuteEvents.pointerUpHandler);
        // 30 frames let the slide finish before the caller reads indexes.
        Player.Frames(30);
    }

    private static bool ViewIsOpen(string name)
    {
        return GameObject.Find(name) != null;
    }

    [Fact]
    public void PlayOpensTheGuideWhoseTwoDragsJoinThePipesTheCarDrivesAndNextStopsAtTheEncryptedLevelFile()
    {
        TestWorld.Fresh();
        new GameObject("GameSetup").AddComponent<GameSetup>();
        Assert.True(Player.RunUntil(() => WindowManagerV2.GetTopView() != null && WindowManagerV2.GetTopView().Name == "SliderCarHomeView", 2000));
        Player.Frames(2);

        Click(GameObject.Find("SliderCarHomeView").transform.Find("PlayButton").gameObject);
        Player.Frames(30);
        Assert.Equal("SlideCarGuidingView", WindowManagerV2.GetTopView().Name);
        // The second guide cube cannot be dragged until the first guide drag is done.
        Assert.False(Cube(4).cubeTransform.GetComponent<SCCubeOnFingerDrag>().enabled);

        // Screen y points up and yIndex points down, so a drag of -w moves the cube to row 2.
        Drag(3, 0, -Singleton<SCGamingManager>.Instance.CubeWidth);
        Assert.Equal(2, Cube(3).yIndex);
        Assert.False(Singleton<SCGamingManager>.Instance.DoesGamePassAfterOneMove());

        Drag(4, -Singleton<SCGamingManager>.Instance.CubeWidth, 0);
        Assert.Equal(0, Cube(4).xIndex);
        Assert.True(Singleton<SCGamingManager>.Instance.DoesGamePassAfterOneMove());

        Assert.True(Player.RunUntil(() => ViewIsOpen("SlideCarGameClearanceView"), 600));
        // GetCubeModelAtAxis takes (x, y); (1,3) is the guide's finish.
        Vector3 finish = Singleton<SCGamingManager>.Instance.GetCubeModelAtAxis(1, 3).cubeTransform.position;
        Assert.True((Singleton<SCGamingManager>.Instance.TargetCar.transform.position - finish).magnitude < 1f);
        SlideCarGameClearance clearance = GameObject.Find("SlideCarGameClearanceView").GetComponent<SlideCarGameClearance>();
        // The guide's clearance has global index -1 and records no progress.
        Assert.Equal(-1, clearance.GameGlobalIndex);
        Assert.Equal(GameCompleteState.playing, SlideCarGameProgressManager.Instance.GameState(0, 0, 0));

        Button next = clearance.transform.Find("NextContainer/NextButton").GetComponent<Button>();
        Assert.True(Player.RunUntil(() => next.gameObject.activeInHierarchy && next.interactable, 600));
        Assert.DoesNotContain(clearance.GetComponentsInChildren<Text>(), text => text.text.EndsWith("%"));
        string log = Logged(() =>
        {
            Click(next.gameObject);
            Player.Frames(2);
        });

        Assert.Equal("Completed", PlayerPrefs.GetString("LetMeOutGuide", ""));
        Assert.False(ViewIsOpen("SlideCarGuidingView"));
        Assert.Equal("SlideCarGamingView", WindowManagerV2.GetTopView().Name);
        // Next leaves the guide for the gaming view, which then reads the level file.
        Assert.Contains("SCGameDataManager.LoadGameData", log);
    }

    [Fact]
    public void APassOnlyWhenThePipesJoinRecordsTheGameAndOpensTheClearance()
    {
        TestWorld.Fresh();
        OpenTestLevel();

        Drag(5, -Singleton<SCGamingManager>.Instance.CubeWidth, 0);
        // The extra 120 frames show that no clearance follows a move that leaves the row broken.
        Player.Frames(120);
        Assert.False(Singleton<SCGamingManager>.Instance.DoesGamePassAfterOneMove());
        Assert.False(ViewIsOpen("SlideCarGameClearanceView"));

        Drag(5, Singleton<SCGamingManager>.Instance.CubeWidth, 0);
        Drag(5, 0, Singleton<SCGamingManager>.Instance.CubeWidth);
        Assert.True(Singleton<SCGamingManager>.Instance.DoesGamePassAfterOneMove());
        Assert.True(Player.RunUntil(() => ViewIsOpen("SlideCarGameClearanceView"), 600));
        Assert.Equal(GameCompleteState.played, SlideCarGameProgressManager.Instance.GameState(0, 0, 0));
        // A pass marks level (0,0,0) as played and opens (0,0,1). Puzzle index 1 corresponds to
        // global index 0.
        Assert.Equal(GameCompleteState.playing, SlideCarGameProgressManager.Instance.GameState(0, 0, 1));
        Assert.Equal(0, GameObject.Find("SlideCarGameClearanceView").GetComponent<SlideCarGameClearance>().GameGlobalIndex);
    }

    [Fact]
    public void ADailyPassGivesItsClearanceTheDailySlideCarLevel()
    {
        TestWorld.Fresh();
        // Today's second slide-car level is (0,1,3): global index 11, line 12 of the level file.
        PlayerPrefs.SetInt("SysaVo_DailyPuzzle_SliderCarProgress", 1);
        GameObject hub = OpenTestLevel(12, "DailyChallengesView");
        Click(hub.transform.Find("Content/SlideCarButton").GetComponent<Button>());
        Player.Frames(30);

        Drag(5, 0, Singleton<SCGamingManager>.Instance.CubeWidth);
        Assert.True(Player.RunUntil(() => ViewIsOpen("SlideCarGameDailyPuzzleClearanceView"), 600));
        // The daily clearance is handed 12, the number the level was given under.
        Assert.Equal(12, GameObject.Find("SlideCarGameDailyPuzzleClearanceView").GetComponent<DailyPuzzleClearanceView>().GameGlobalIndex);
    }

    [Fact]
    public void ACubeSlidesAlongOneAxisUpToTheFirstBlockedCellOrTheEdge()
    {
        TestWorld.Fresh();
        OpenTestLevel();
        float w = Singleton<SCGamingManager>.Instance.CubeWidth;

        // The larger component picks the axis. The cube stops at x 2, before the block at (3,1),
        // and its old cell becomes Blank.
        Drag(5, 3 * w, w / 4);
        Assert.Equal(2, Cube(5).xIndex);
        Assert.Equal(1, Cube(5).yIndex);
        Assert.Same(Cube(5), Singleton<SCGamingManager>.Instance.GetCubeModelAtAxis(2, 1));
        Assert.Equal(SCCubeType.Blank, Singleton<SCGamingManager>.Instance.GetCubeModelAtAxis(1, 1).CubeType);

        // With no block below, the cube stops at the bottom edge, row 3.
        Drag(5, w / 4, -3 * w);
        Assert.Equal(2, Cube(5).xIndex);
        Assert.Equal(3, Cube(5).yIndex);

        // The cube stops under the finish at (2,0). A cell's centre is at origin + ((x + 0.5)w,
        // -(y + 0.5)w).
        Drag(5, 0, 3 * w);
        Assert.Equal(1, Cube(5).yIndex);
        float expectedY = Singleton<SCGamingManager>.Instance.GameAreaOriginPos.y - 1.5f * w;
        Assert.Equal(expectedY, Cube(5).cubeTransform.localPosition.y, 2);

        // The cell (1,1) is now blank, so the slide runs to the left edge.
        Drag(5, -3 * w, 0);
        Assert.Equal(0, Cube(5).xIndex);
        Assert.Equal(1, Cube(5).yIndex);
    }

    [Fact]
    public void UndoAndRedoReplayAMoveAndResetRebuildsTheLevel()
    {
        TestWorld.Fresh();
        GameObject view = OpenTestLevel();
        float w = Singleton<SCGamingManager>.Instance.CubeWidth;
        Drag(5, 3 * w, 0);
        Assert.Equal(2, Cube(5).xIndex);

        Click(view.transform.Find("UndoButton").gameObject);
        Player.Frames(30);
        Assert.Equal(1, Cube(5).xIndex);
        Assert.Same(Cube(5), Singleton<SCGamingManager>.Instance.GetCubeModelAtAxis(1, 1));
        // With one move made, one undo leaves nothing more to undo.
        Assert.Null(Singleton<SCGamingManager>.Instance.MoveHistory.GetLatestUndoStep());

        Click(view.transform.Find("RedoButton").gameObject);
        Player.Frames(30);
        Assert.Equal(2, Cube(5).xIndex);
        Assert.Null(Singleton<SCGamingManager>.Instance.MoveHistory.GetLatestRedoStep());

        Click(view.transform.Find("mResetButton").gameObject);
        Player.Frames(30);
        Assert.Equal(1, Cube(5).xIndex);
        Assert.Equal(SCCubeType.Blank, Singleton<SCGamingManager>.Instance.GetCubeModelAtAxis(2, 1).CubeType);
        Assert.Null(Singleton<SCGamingManager>.Instance.MoveHistory.GetLatestUndoStep());
        // Reset rebuilds the seven non-blank cells and adds none.
        Assert.Equal(7, view.transform.Find("GameArea/Cubes").childCount);
    }

    [Fact]
    public void AFreeHintShowsTheSolutionPathOverTheBoard()
    {
        TestWorld.Fresh();
        PlayerPrefs.SetInt("car_puzzle_common_hints_key", 1);
        GameObject view = OpenTestLevel();
        Transform hints = view.transform.Find("GameArea/HintCubes");
        Assert.False(hints.gameObject.activeSelf);

        Click(view.transform.Find("mHintButton").gameObject);
        Player.Frames(2);

        Assert.True(hints.gameObject.activeSelf);
        // There is one hint cube per succPath cell. The second cube sits at the centre of (1,0),
        // the cell the pipe must reach.
        Assert.Equal(3, hints.childCount);
        float w = Singleton<SCGamingManager>.Instance.CubeWidth;
        Vector3 origin = Singleton<SCGamingManager>.Instance.GameAreaOriginPos;
        Assert.Equal(origin.x + 1.5f * w, hints.GetChild(1).localPosition.x, 2);
        Assert.Equal(origin.y - 0.5f * w, hints.GetChild(1).localPosition.y, 2);
        // Showing the hint used the single free hint.
        Assert.Equal(0, Singleton<HintDataManager>.Instance.CurrentFreeHintCount());
    }
}
