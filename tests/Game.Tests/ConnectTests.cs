using System.Collections.Generic;
using System.Reflection;
using ConnectGame;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Connect (line link) game: its start, drawing lines with a finger, the win rule, cutting,
/// hint, restart, pass and next, and the guide.
/// </summary>
public class ConnectTests
{
    /// <summary>
    /// Boots from LoadingDate, the game's own entry screen, and hands back the Connect view it
    /// opens.
    /// </summary>
    private static ConnectGamingView OpenConnectStart()
    {
        return Finger.Start<LoadingDate>("ConnectGamingView").GetComponent<ConnectGamingView>();
    }

    private static ConnectGameBlock Cell(Transform gamearea, int index)
    {
        // Blocks are matched by NumIndex, not by child order.
        foreach (var block in gamearea.GetComponentsInChildren<ConnectGameBlock>())
        {
            if (block != null && block.NumIndex == index)
            {
                return block;
            }
        }
        // Null means no block on the board carries this index.
        return null;
    }

    /// <summary>
    /// A finger pressed on the first cell, dragged over the others in turn and lifted.
    /// </summary>
    private static void Draw(Transform gamearea, IList<int> cells)
    {
        Finger.Draw(cells, index => Cell(gamearea, index));
    }

    private static List<List<int>> Solution()
    {
        return ConnectGameDataManager.Instance.DataModel.successPathList;
    }

    private static ConnectGameBuilder Builder(ConnectGamingView view)
    {
        // Every block is taken to share one builder, so the first block found is enough. A board
        // with no blocks makes this throw.
        return view.Gamearea.GetComponentInChildren<ConnectGameBlock>().Builder;
    }

    private static List<int> Road(ConnectGamingView view, int color)
    {
        // A colour with no line has no entry here, which is why the hint test checks ContainsKey
        // first.
        return Builder(view).ColorRoadsDic[color].ConvertAll(b => b.NumIndex);
    }

    private static Button ButtonOf(object owner, string field)
    {
        // The field is read by name, so renaming it in the view breaks this lookup. A missing
        // field fails at GetValue.
        FieldInfo f = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        return (Button)f.GetValue(owner);
    }

    private static string LevelLabel(ConnectGamingView view)
    {
        return view.transform.Find("levelTxt").GetComponent<Text>().text;
    }

    /// <summary>
    /// Waits for the clearance screen to show its next button, then presses it.
    /// </summary>
    private static void PressNext()
    {
        Assert.True(Player.RunUntil(() => GameObject.Find("SlideCarGameClearanceView") != null));
        var clearance = GameObject.Find("SlideCarGameClearanceView").GetComponent<SlideCarGameClearance>();
        // One frame lets the clearance screen set up before its button is polled.
        Player.Frames(1);
        Assert.True(Player.RunUntil(() => ButtonOf(clearance, "nextGameBtn").interactable));
        ButtonOf(clearance, "nextGameBtn").onClick.Invoke();
        // Two frames let the next level build before the caller checks it.
        Player.Frames(2);
    }

    private static void SolveAndNext(ConnectGamingView view)
    {
        foreach (var path in Solution())
        {
            Draw(view.Gamearea, path);
        }
        PressNext();
    }

    [Fact]
    public void StartOpensLevelOneAndDrawingEverySolutionPassesItCarsRunAndNextLoadsLevelTwo()
    {
        TestWorld.Fresh();
        ConnectGamingView view = OpenConnectStart();
        // The label counts from 1 while curlevel.level counts from 0.
        Assert.Equal("Lv. 1", LevelLabel(view));
        Assert.Equal(16, view.Gamearea.GetComponentsInChildren<ConnectGameBlock>().Length);

        List<List<int>> solution = Solution();
        foreach (var path in solution)
        {
            Draw(view.Gamearea, path);
        }
        // Input is blocked while the cars drive the lines; each car ends on its line's last cell.
        Assert.True(view.Notouch.activeSelf);
        Assert.True(Player.RunUntil(() => GameObject.Find("SlideCarGameClearanceView") != null));
        Assert.False(view.Notouch.activeSelf);
        Transform cars = view.transform.Find("Car");
        for (int i = 0; i < solution.Count; i++)
        {
            // Car i is matched to solution path i by child order, so the cars must be ordered like
            // the solution.
            Vector3 end = Cell(view.Gamearea, solution[i][solution[i].Count - 1]).transform.position;
            Assert.True((cars.GetChild(i).position - end).magnitude < 0.01f);
        }
        Assert.Equal(GameCompleteState.played, ConnectGameProgressManager.Instance.GameState(0, 0, 0));

        PressNext();
        Assert.Equal("Lv. 2", LevelLabel(view));
        // Zero-based: the second level is 1.
        Assert.Equal(1, MonoSingleton<ConnectGameManager>.Instance.curlevel.level);
        // The lines of the passed level must not carry over to the next board.
        Assert.Empty(Builder(view).ColorRoadsDic);
        Assert.Equal(16, view.Gamearea.GetComponentsInChildren<ConnectGameBlock>().Length);
    }

    [Fact]
    public void ALevelPassesOnlyWhenEveryColourIsJoinedAndEveryCellCovered()
    {
        TestWorld.Fresh();
        ConnectGamingView view = OpenConnectStart();
        // Level 1: colour 1 runs 10,6,5,9 in the solution, but 10 and 9 are neighbours.
        Draw(view.Gamearea, Solution()[0]);
        Draw(view.Gamearea, Solution()[2]);
        // Colour 1 stops at 5 and leaves cell 9 empty: no pass, and no tip yet.
        Draw(view.Gamearea, new List<int> { 10, 6, 5 });
        Assert.False(view.Notouch.activeSelf);
        Assert.False(view.tipstext.enabled);

        // This joins colour 1's ends straight from 10 to 9, leaving 6 and 5 uncovered. The tip
        // shows and the empty cells are marked.
        Draw(view.Gamearea, new List<int> { 10, 9 });
        Assert.False(view.Notouch.activeSelf);
        Assert.True(view.tipstext.enabled);
        Assert.True(Cell(view.Gamearea, 5).bottomImg.enabled);
        Assert.True(Cell(view.Gamearea, 6).bottomImg.enabled);
        // After 80 frames the tip and the marks are gone again.
        Player.Frames(80);
        Assert.False(view.tipstext.enabled);
        Assert.False(Cell(view.Gamearea, 5).bottomImg.enabled);

        // Only now is every colour joined and every cell covered, so the board locks for the cars.
        Draw(view.Gamearea, Solution()[1]);
        Assert.True(view.Notouch.activeSelf);
        Assert.True(Player.RunUntil(() => GameObject.Find("SlideCarGameClearanceView") != null));
    }

    [Fact]
    public void CrossingAnotherLineCutsItAndGoingBackOverYourOwnTrimsIt()
    {
        TestWorld.Fresh();
        ConnectGamingView view = OpenConnectStart();
        Draw(view.Gamearea, Solution()[2]);
        Assert.Equal(new List<int> { 0, 1, 2, 3, 7, 11 }, Road(view, 2));

        // Colour 1 crosses colour 2 at cell 7. Colour 2 is cut back to the cells before 7, losing
        // 11 as well.
        Draw(view.Gamearea, new List<int> { 10, 6, 7 });
        Assert.Equal(new List<int> { 10, 6, 7 }, Road(view, 1));
        Assert.Equal(new List<int> { 0, 1, 2, 3 }, Road(view, 2));
        Assert.Equal(1, Cell(view.Gamearea, 7).ColorIndex);

        // Dragging from the line's end back onto its own cell 6 drops everything after 6.
        Draw(view.Gamearea, new List<int> { 7, 6 });
        Assert.Equal(new List<int> { 10, 6 }, Road(view, 1));
    }

    [Fact]
    public void AHintDrawsOneColoursSolutionAndLocksItsCells()
    {
        TestWorld.Fresh();
        // One free hint, so pressing the button spends it rather than asking to buy.
        PlayerPrefs.SetInt("car_puzzle_common_hints_key", 1);
        ConnectGamingView view = OpenConnectStart();
        // A wrong colour-1 line, so the hint has something to overwrite.
        Draw(view.Gamearea, new List<int> { 10, 6, 7 });

        ButtonOf(view, "hintButton").onClick.Invoke();

        ConnectGameBuilder builder = Builder(view);
        int hinted = -1;
        // A hinted colour has exactly its solution's cells. Order is not checked.
        for (int c = 0; c < Solution().Count; c++)
        {
            if (builder.ColorRoadsDic.ContainsKey(c) && Road(view, c).Count == Solution()[c].Count && Road(view, c).TrueForAll(Solution()[c].Contains))
            {
                hinted = c;
            }
        }
        Assert.NotEqual(-1, hinted);
        foreach (int cell in Solution()[hinted])
        {
            // raycastTarget off is how a hinted cell refuses further touches.
            Assert.False(Cell(view.Gamearea, cell).roadImg.raycastTarget);
        }
        Assert.Equal(0, HintDataManager.Instance.CurrentFreeHintCount());
    }

    [Fact]
    public void RestartClearsTheBoard()
    {
        TestWorld.Fresh();
        ConnectGamingView view = OpenConnectStart();
        Draw(view.Gamearea, Solution()[0]);

        ButtonOf(view, "restartButton").onClick.Invoke();
        // One frame lets the board rebuild after the restart.
        Player.Frames(1);

        Assert.Empty(Builder(view).ColorRoadsDic);
        Assert.Equal(16, view.Gamearea.GetComponentsInChildren<ConnectGameBlock>().Length);
        Assert.Equal(BlockType.none, Cell(view.Gamearea, 8).type);
        Assert.Equal("Lv. 1", LevelLabel(view));
    }

    [Fact]
    public void PassingTheLastGameOfAStageOpensTheNextStageAndTheStartResumesThere()
    {
        TestWorld.Fresh();
        // Games 0 to 6 of stage 0 are passed, so the start opens game 7, shown as "Lv. 8".
        ConnectGameProgressManager.Instance.InitData();
        for (int game = 0; game < 7; game++)
        {
            ConnectGameProgressManager.Instance.DidPlay(0, 0, game);
        }
        ConnectGamingView view = OpenConnectStart();
        Assert.Equal("Lv. 8", LevelLabel(view));

        SolveAndNext(view);

        // Passing stage 0's last game finishes the stage and opens stage 1's first game. The label
        // keeps counting: 8 + 1 = "Lv. 9" on a 5x5 board.
        Assert.Equal(GameCompleteState.played, ConnectGameProgressManager.Instance.StageState(0, 0));
        Assert.Equal(GameCompleteState.playing, ConnectGameProgressManager.Instance.GameState(0, 1, 0));
        Assert.Equal("Lv. 9", LevelLabel(view));
        Assert.Equal(25, view.Gamearea.GetComponentsInChildren<ConnectGameBlock>().Length);
    }

    [Fact]
    public void TheGuideLeadsTheFingerAlongItsPathsAndThenOpensTheGame()
    {
        TestWorld.Fresh();
        GameSetup.SetUpShared();
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PreloadAndroidNativeSound();
        ConnectGameProgressManager.Instance.InitData();
        WindowManagerV2.ShowView("ConnectGameGuideView");
        // The guide needs these frames before its finger appears.
        Player.Frames(90);
        var guide = GameObject.Find("ConnectGameGuideView").GetComponent<ConnectGameGuideView>();
        Assert.True(guide.GuideFinger.gameObject.activeSelf);

        foreach (var path in Solution())
        {
            Draw(guide.Gamearea, path);
        }
        // The guide advances one step per drawn path of its level.
        Assert.Equal(3, guide.GuideIndex);
        Assert.True(Player.RunUntil(() => GameObject.Find("SlideCarGameClearanceView") != null));
        // This flag is what marks the guide as done.
        Assert.Equal("Completed", PlayerPrefs.GetString("ConnectGuide"));

        PressNext();
        // Next replaces the guide with the normal game at level 1.
        Assert.Null(GameObject.Find("ConnectGameGuideView"));
        Assert.Equal("Lv. 1", LevelLabel(GameObject.Find("ConnectGamingView").GetComponent<ConnectGamingView>()));
    }
}
