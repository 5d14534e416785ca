using System.Collections.Generic;
using PlumberGame;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Finger;

/// <summary>
/// The Plumber game: its start, turning pieces, the trace and win rules on the shipped levels,
/// pass and next, hint, restart, the progress manager's pass to the next stage, and the guide.
/// </summary>
public class PlumberTests
{
    private static GameObject OpenPlumberStart()
    {
        return Start<TestGameMain>("PlumberGamingView");
    }

    /// <summary>What a start sets up before its first screen (TestGameMain does it in Awake).</summary>
    private static void SetUpShared()
    {
        GameSetup.SetUpShared();
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PreloadAndroidNativeSound();
        Player.Frame();
    }

    /// <summary>
    /// Pieces are compared with the solution entry at the same board index.
    /// </summary>
    private static int Wrong(GameObject board)
    {
        int wrong = 0;
        foreach (var item in board.GetComponentsInChildren<PlumberGameItem>())
        {
            if (!item.checkRightRotation(PlumbergameDataManager.Instance.successdatas[item.index].Rotate))
            {
                wrong++;
            }
        }
        return wrong;
    }

    private static void Solve(GameObject board)
    {
        // Thirty frames let the last turns and the pass check finish.
        SolvePlumber(board);
        Player.Frames(30);
    }

    private static string LevelLabel(GameObject view)
    {
        return view.transform.Find("levelTxt").GetComponent<Text>().text;
    }

    private static SlideCarGameClearance WaitForClearance()
    {
        Assert.True(Player.RunUntil(() => GameObject.Find("SlideCarGameClearanceView") != null));
        return GameObject.Find("SlideCarGameClearanceView").GetComponent<SlideCarGameClearance>();
    }

    /// <summary>A board of plain pieces for the rules engine, built from one layout of a shipped level.</summary>
    private static PlumberPuzzleKiller Board(List<ItemCongfig> cells)
    {
        var all = new List<GameObject>();
        for (int i = 0; i < cells.Count; i++)
        {
            var cell = new GameObject("cell" + i);
            // RoadsId 0 is an empty cell. It still gets an object so that list positions match
            // board indexes.
            if (cells[i].RoadsId != 0)
            {
                var item = cell.AddComponent<PlumberGameItem>();
                // A clone, so the rules engine cannot alter the loaded level data.
                item.Road = cells[i].clone();
                item.index = i;
                item.setOutletPairs();
            }
            all.Add(cell);
        }
        var killer = new PlumberPuzzleKiller(all);
        // The colour callback does nothing here; only the rule results are read.
        killer.makeAllRoadChangeColor((road, color) => { });
        return killer;
    }

    private static List<ItemCongfig> Clone(List<ItemCongfig> cells)
    {
        // Deep copies, so edits stay out of the data manager's lists.
        return cells.ConvertAll(c => c.clone());
    }

    [Fact]
    public void StartOpensLevelOneAndTurningItToTheSolutionPassesItAndNextLoadsLevelTwo()
    {
        TestWorld.Fresh();
        GameObject view = OpenPlumberStart();
        Assert.Equal("Lv. 1", LevelLabel(view));
        var gaming = view.GetComponent<PlumberGameView>();

        // A turn that leaves the board unsolved does not pass.
        var pieces = view.GetComponentsInChildren<PlumberGameItem>();
        PlumberGameItem corner = System.Array.Find(pieces, p => p.index == 1);
        Click(corner);
        Player.Frames(30);
        // One tap on piece 1 leaves rotation 3 and the board unsolved.
        Assert.Equal(3, corner.Road.Rotate);
        Assert.False(gaming.GameHadPass);

        Solve(view);
        Assert.True(gaming.GameHadPass);
        SlideCarGameClearance clearance = WaitForClearance();
        // The car drove from the source to the exit.
        Transform car = view.transform.Find("Car").GetChild(0);
        Transform exit = view.transform.Find("Exit").GetChild(0);
        // Within 0.01 units counts as the car having arrived.
        Assert.True((car.position - exit.position).magnitude < 0.01f);

        clearance.ProcceedToNextGame(true);
        Player.Frames(5);
        // Zero-based level 1 is shown as "Lv. 2".
        Assert.Equal(1, PlumberGameManager.Instance.curlevel.level);
        Assert.Equal("Lv. 2", LevelLabel(view));
        Assert.False(gaming.GameHadPass);
        // Level 2 has two exits.
        Assert.Equal(2, view.transform.Find("Exit").childCount);
    }

    [Fact]
    public void ShippedLevelsPassAtTheirSolutionOnlyAndNotAtTheStartOrWithOnePieceOff()
    {
        TestWorld.Fresh();
        // Seventeen levels: the one at (0,-1,-1) plus two stages of 8.
        var levels = new List<PlumberGamelevel> { new PlumberGamelevel(0, -1, -1) };
        for (int stage = 0; stage < 2; stage++)
        {
            for (int game = 0; game < 8; game++)
            {
                levels.Add(new PlumberGamelevel(0, stage, game));
            }
        }
        foreach (var level in levels)
        {
            var data = PlumbergameDataManager.Instance;
            data.LoadPlumberGameData(level);
            // The solution lists every cell of the width x height grid, empty ones included.
            Assert.Equal(data.PlumberCurrentleveldata.widthNum * data.PlumberCurrentleveldata.heightNum, data.successdatas.Count);
            Assert.False(Board(data.Itemdatas).CheckPlumberGameWin());
            Assert.True(Board(data.successdatas).CheckPlumberGameWin());
            for (int i = 0; i < data.successdatas.Count; i++)
            {
                int id = data.successdatas[i].RoadsId;
                if (id == 0 || id == 1 || id == 2)
                {
                    continue;
                }
                var off = Clone(data.successdatas);
                // A quarter turn; rotation 3 wraps to 0.
                off[i].Rotate = (off[i].Rotate + 1) % 4;
                Assert.False(Board(off).CheckPlumberGameWin());
            }
        }
    }

    [Fact]
    public void TraceColoursEachPathWithItsSourceAndAnExitFedAnotherColourFails()
    {
        TestWorld.Fresh();
        PlumbergameDataManager.Instance.LoadPlumberGameData(new PlumberGamelevel(0, 0, 1));
        PlumberPuzzleKiller solved = Board(PlumbergameDataManager.Instance.successdatas);
        // Level (0,0,1) has two paths.
        Assert.Equal(2, solved.AllPathInGame.Count);
        foreach (var path in solved.AllPathInGame)
        {
            // A path takes its source's colour, and every piece on it must have an outlet of that
            // colour.
            int color = solved.RoadsHead[path.pathID].GetComponent<PlumberGameItem>().Road.color;
            foreach (var tile in path.path)
            {
                Assert.Contains(tile.GetComponent<PlumberGameItem>().OutLetPairs, o => o.Color == color);
            }
        }

        // The two sources swap colours: every piece lies as the solution, but each exit gets the
        // other colour.
        var swapped = Clone(PlumbergameDataManager.Instance.successdatas);
        swapped[0].color = 2;
        swapped[3].color = 1;
        Assert.False(Board(swapped).CheckPlumberGameWin());
    }

    [Fact]
    public void HintTurnsAboutOnePieceInFiveToTheSolutionAndLocksThem()
    {
        TestWorld.Fresh();
        PlayerPrefs.SetInt("car_puzzle_common_hints_key", 1);
        GameObject view = OpenPlumberStart();
        // Level 1 starts with 4 of its 7 pieces wrong.
        Assert.Equal(4, Wrong(view));

        view.transform.Find("hintButton").GetComponent<Button>().onClick.Invoke();
        Player.Frames(30);
        // Level 1 has 7 pieces: 7 / 5 = 1.4, so two wrong pieces are turned.
        Assert.Equal(2, Wrong(view));
        Assert.Equal(0, HintDataManager.Instance.CurrentFreeHintCount());
        // The hinted piece is marked isCurrent, and a tap must leave its rotation alone.
        PlumberGameItem hinted = System.Array.Find(view.GetComponentsInChildren<PlumberGameItem>(), p => p.isCurrent);
        int rotate = hinted.Road.Rotate;
        Click(hinted);
        Player.Frames(30);
        Assert.Equal(rotate, hinted.Road.Rotate);
    }

    [Fact]
    public void RestartRebuildsTheStartLayout()
    {
        TestWorld.Fresh();
        GameObject view = OpenPlumberStart();
        PlumberGameItem first = System.Array.Find(view.GetComponentsInChildren<PlumberGameItem>(), p => p.index == 1);
        Click(first);
        Player.Frames(30);

        view.transform.Find("restartButton").GetComponent<Button>().onClick.Invoke();
        Player.Frames(2);
        var pieces = view.GetComponentsInChildren<PlumberGameItem>();
        // Restart keeps all 7 pieces and turns each one back to its start rotation.
        Assert.Equal(7, pieces.Length);
        foreach (var item in pieces)
        {
            Assert.Equal(PlumbergameDataManager.Instance.Itemdatas[item.index].Rotate, item.Road.Rotate);
        }
    }

    [Fact]
    public void ProgressManagerStartsALevelAndItsPassOpensTheNextStage()
    {
        TestWorld.Fresh();
        SetUpShared();
        var progress = PlumberGameProgressManager.Instance;
        // Seven of stage 0's 8 games are passed; stage 1 stays closed until game 7 is passed.
        for (int game = 0; game < 7; game++)
        {
            progress.DidPlay(0, 0, game);
        }
        Assert.Equal(GameCompleteState.future_play, progress.GameState(0, 1, 0));

        // Clicking game 7 opens the gaming view on it.
        progress.DidClickGameItem(0, 0, 7);
        Player.Frames(2);
        GameObject view = GameObject.Find("PlumberGamingView");
        Assert.Equal("Lv. 8", LevelLabel(view));
        Solve(view);
        WaitForClearance().ProcceedToNextGame(true);
        Player.Frames(5);

        Assert.Equal(GameCompleteState.played, progress.GameState(0, 0, 7));
        // Both zero-based: stage 1, game 0, shown as "Lv. 9".
        Assert.Equal(1, PlumberGameManager.Instance.curlevel.stage);
        Assert.Equal(0, PlumberGameManager.Instance.curlevel.level);
        Assert.Equal("Lv. 9", LevelLabel(view));
        Assert.NotEqual(GameCompleteState.future_play, progress.GameState(0, 1, 0));
    }

    [Fact]
    public void GuidePlaysItsLevelThenOpensTheGamingView()
    {
        TestWorld.Fresh();
        SetUpShared();
        GameObject guide = WindowManagerV2.ShowView("PlumberGameGuideView", 10);
        Player.Frames(2);
        Solve(guide);
        SlideCarGameClearance clearance = WaitForClearance();
        Assert.Equal("Completed", PlayerPrefs.GetString("PlumberGuide"));

        clearance.ProcceedToNextGame(true);
        Player.Frames(5);
        // Unity's == sees the destroyed guide as null.
        Assert.True(guide == null);
        Assert.Equal("Lv. 1", LevelLabel(GameObject.Find("PlumberGamingView")));
    }
}
