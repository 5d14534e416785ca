using System.Reflection;
using ConnectGame;
using PlumberGame;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Finger;

/// <summary>
/// The daily challenges: the hub, today's levels of each game, the daily clearance with its chest,
/// and a new day.
/// </summary>
public class DailyTests
{
    /// <summary>
    /// Both this test and the manager's day count read this key, so the spelling must stay exactly
    /// as it is.
    /// </summary>
    private const string FirstLoginKey = "SysaVo_DailyPuzzle_FristLogintime";

    /// <summary>What the start of the game sets up before any screen.</summary>
    private static void SetUp()
    {
        GameSetup.SetUpShared();
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PreloadAndroidNativeSound();
        Player.Frames(1);
    }

    private static GameObject OpenHub()
    {
        GameObject hub = WindowManagerV2.ShowView("DailyChallengesView");
        // Thirty frames let the hub build its buttons and bars.
        Player.Frames(30);
        return hub;
    }

    private static void ClickGame(GameObject hub, string button)
    {
        Click(hub.transform.Find("Content/" + button).GetComponent<Button>());
        Player.Frames(2);
    }

    private static string Bar(GameObject hub, string button)
    {
        return hub.transform.Find("Content/" + button + "/ProgressText").GetComponent<Text>().text;
    }

    private static string LevelLabel(GameObject view)
    {
        return view.transform.Find("levelTxt").GetComponent<Text>().text;
    }

    private static Button ButtonOf(object owner, string field)
    {
        return (Button)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }

    private static void SetFirstLoginDaysAgo(int days)
    {
        // 86400 seconds per day; 3 days back is 259,200 seconds. The L keeps the product a long,
        // so large day counts cannot overflow an int.
        PlayerPrefs.SetString(FirstLoginKey, (TimeUtils.GetCurrentLocalSeconds() - days * 86400L).ToString());
    }

    private static DailyPuzzleClearanceView WaitForClearance()
    {
        Assert.True(Player.RunUntil(() => GameObject.Find("SlideCarGameDailyPuzzleClearanceView") != null));
        // One frame lets the clearance view finish setting up before it is read.
        Player.Frame();
        return GameObject.Find("SlideCarGameDailyPuzzleClearanceView").GetComponent<DailyPuzzleClearanceView>();
    }

    /// <summary>Waits until the button has slid in and can be pressed, then presses it.</summary>
    private static void Press(DailyPuzzleClearanceView clearance, string button)
    {
        Button b = ButtonOf(clearance, button);
        // The button slides in, so it is active before it is interactable. Both must hold before
        // the click.
        Assert.True(Player.RunUntil(() => b.gameObject.activeInHierarchy && b.interactable));
        Click(b);
        Player.Frames(2);
    }

    [Fact]
    public void TodaysConnectLevelsPlayFromTheHubAndTheThirdPassOpensTheChestThenThePlumberLevelsFollow()
    {
        TestWorld.Fresh();
        SetUp();
        GameObject hub = OpenHub();
        Assert.Equal("0/3", Bar(hub, "LineLinkButton"));

        ClickGame(hub, "LineLinkButton");
        var connect = GameObject.Find("ConnectGamingView").GetComponent<ConnectGamingView>();
        // Day 0 gives (0,0,1), a 4x4 board, then (0,1,1) and (0,1,0), 5x5 boards.
        int[] cells = { 16, 25, 25 };
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal("Daily Puzzle 3-" + (i + 1), LevelLabel(connect.gameObject));
            Assert.Equal(cells[i], connect.Gamearea.GetComponentsInChildren<ConnectGameBlock>().Length);
            DrawSolution(connect.Gamearea, keepFirstBlockPerIndex: false);
            DailyPuzzleClearanceView clearance = WaitForClearance();
            // The hub stays open behind the game, and its bar updates after each pass.
            Assert.Equal((i + 1) + "/3", Bar(hub, "LineLinkButton"));
            // The first two passes offer next. The third, with the bar full, offers the chest
            // instead.
            if (i < 2)
            {
                Press(clearance, "nextGameBtn");
            }
            else
            {
                Press(clearance, "openChestBtn");
                Assert.Equal(1f, clearance.transform.Find("ChestBar/Slider").GetComponent<Slider>().value);
            }
        }
        // The chest opens the luck draw, whose close button becomes usable only later.
        Transform draw = GameObject.Find("SysaVoLuckDrawView").transform;
        Button close = draw.Find("CloseButton").GetComponent<Button>();
        Assert.True(Player.RunUntil(() => close.interactable));
        Click(close);
        Player.Frames(4);

        Assert.Null(GameObject.Find("SysaVoLuckDrawView"));
        Assert.Null(GameObject.Find("SlideCarGameDailyPuzzleClearanceView"));
        Assert.Null(GameObject.Find("ConnectGamingView"));
        // From a fresh save, this run ends with 50 coins.
        Assert.Equal(50, InstanceHolder.CoinManager.Coins);
        // A finished game shows the open box and "Completed", and hides its play button.
        Assert.Equal("daily_challenge_open_box", hub.transform.Find("Content/LineLinkButton/Box").GetComponent<Image>().sprite.name);
        Assert.True(hub.transform.Find("Content/LineLinkButton/Completed").gameObject.activeSelf);
        Assert.False(hub.transform.Find("Content/LineLinkButton/PlayButton").gameObject.activeSelf);

        // The hub moved on to Plumber, the first unfinished game: day 0 opens with (0,0,0), a 4x4
        // board, then (0,1,0), a 5x5 one.
        GameObject plumber = GameObject.Find("PlumberGamingView");
        Assert.Equal("Daily Puzzle 1-1", LevelLabel(plumber));
        Assert.Equal(4, PlumbergameDataManager.Instance.PlumberCurrentleveldata.widthNum);
        SolvePlumber(plumber, framesBetweenTaps: 8);
        Press(WaitForClearance(), "nextGameBtn");
        Assert.Equal("1/3", Bar(hub, "PlumberButton"));
        Assert.Equal("Daily Puzzle 1-2", LevelLabel(plumber));
        Assert.Equal(5, PlumbergameDataManager.Instance.PlumberCurrentleveldata.widthNum);
    }

    [Fact]
    public void OnALaterDayTheHubShowsNewLevelsAndEmptyBars()
    {
        // The save folder is kept so the relaunch below reads the same data.
        string dir = TestWorld.Fresh();
        SetUp();
        GameObject hub = OpenHub();
        ClickGame(hub, "PlumberButton");
        GameObject plumber = GameObject.Find("PlumberGamingView");
        // Day 0 opens with (0,0,0), a board of 7 pieces.
        Assert.Equal(7, plumber.GetComponentsInChildren<PlumberGameItem>().Length);
        SolvePlumber(plumber, framesBetweenTaps: 8);
        WaitForClearance();
        Assert.Equal("1/3", Bar(hub, "PlumberButton"));
        // Moving the first login one day back makes the relaunch fall on day 1.
        SetFirstLoginDaysAgo(1);

        // The game starts again the next day with what it saved.
        TestWorld.Fresh();
        // Fresh gave a new folder; pointing back at the old one makes this a restart with the old
        // save.
        Player.DataPath = dir;
        SetUp();
        hub = OpenHub();
        // The new day starts every bar at 0.
        Assert.Equal("0/3", Bar(hub, "PlumberButton"));
        Assert.Equal("0/3", Bar(hub, "LineLinkButton"));
        ClickGame(hub, "PlumberButton");
        plumber = GameObject.Find("PlumberGamingView");
        Assert.Equal("Daily Puzzle 1-1", LevelLabel(plumber));
        // Day 1 opens with (0,0,1), a board of 11 pieces.
        Assert.Equal(11, plumber.GetComponentsInChildren<PlumberGameItem>().Length);
    }

    [Fact]
    public void DayIndexCountsCalendarDaysFromTheFirstLoginUpTo29AndANewDayResetsProgress()
    {
        TestWorld.Fresh();
        DailyChallengesManager manager = DailyChallengesManager.Instance;
        // With no first login stored, today is day 0.
        Assert.Equal(0, manager.curDailyChallengeIndex);
        manager.addplumberProgress();
        manager.addLineLinkProgress();
        // A second manager reads the stored progress back.
        Assert.Equal(1, new DailyChallengesManager().plumbergameProgress);

        SetFirstLoginDaysAgo(3);
        Assert.Equal(3, manager.curDailyChallengeIndex);
        SetFirstLoginDaysAgo(100);
        // The index stops at 29, the last of the 30 daily configs.
        Assert.Equal(29, manager.curDailyChallengeIndex);
        Assert.Equal(29, DailyChallengesManager.Instance.alldailychallenges.configlist.Count - 1);

        // A manager built after the day changed resets every game's progress and writes 0 back.
        var nextLaunch = new DailyChallengesManager();
        Assert.Equal(0, nextLaunch.plumbergameProgress);
        Assert.Equal(0, nextLaunch.LineLinkProgress);
        Assert.Equal(0, PlayerPrefs.GetInt("SysaVo_DailyPuzzle_plumbergameProgress"));
    }

    [Fact]
    public void ProgressStopsAtThreeAndTheLastLevelStaysCurrent()
    {
        TestWorld.Fresh();
        DailyChallengesManager manager = DailyChallengesManager.Instance;
        // Four passes per game; progress stops at 3.
        for (int i = 0; i < 4; i++)
        {
            manager.addplumberProgress();
            manager.addSliderCargameProgress();
            manager.addLineLinkProgress();
        }
        Assert.Equal(3, manager.plumbergameProgress);
        Assert.Equal(3, manager.SliderCarProgress);
        Assert.Equal(3, new DailyChallengesManager().LineLinkProgress);
        // At 3/3 the current level stays day 0's third, index 2.
        Assert.Same(manager.alldailychallenges.configlist[0].Plumberlevels[2], manager.CurPlumber);
    }

    [Fact]
    public void AFinishedGameSendsTheHubToPlumberThenSlideCarThenConnectThenHome()
    {
        TestWorld.Fresh();
        SetUp();
        // The home view sits under the hub, so finishing everything returns to it.
        WindowManagerV2.ShowView("SliderCarHomeView");
        GameObject hub = OpenHub();
        DailyChallengesManager manager = DailyChallengesManager.Instance;
        // Progress goes to the first unfinished game in the order Plumber, Slide Car, Connect,
        // even when Connect was the one passed.
        manager.ChallengePassedAction(UserCoinManager.GameTypeForCoin.LineLink);
        Assert.NotNull(GameObject.Find("PlumberGamingView"));
        WindowManagerV2.CloseView(10);

        for (int i = 0; i < 3; i++)
        {
            manager.addplumberProgress();
        }
        // At 3/3 the Plumber button opens nothing.
        ClickGame(hub, "PlumberButton");
        Assert.Null(GameObject.Find("PlumberGamingView"));
        // Slide Car opens in daily mode with today's game.
        manager.ChallengePassedAction(UserCoinManager.GameTypeForCoin.Plumber);
        Player.Frames(2);
        Assert.NotNull(GameObject.Find("SlideCarGamingView"));
        Assert.True(SlideCarGame.SCGamingManager.Instance.isDailyPuzzle);
        Assert.Equal(manager.CurSliderCar.game, SlideCarGame.SCGamingManager.Instance.currentGameInfo.Game);
        WindowManagerV2.CloseView(10);

        for (int i = 0; i < 3; i++)
        {
            manager.addSliderCargameProgress();
        }
        manager.ChallengePassedAction(UserCoinManager.GameTypeForCoin.SliderCar);
        Assert.NotNull(GameObject.Find("ConnectGamingView"));
        WindowManagerV2.CloseView(10);

        for (int i = 0; i < 3; i++)
        {
            manager.addLineLinkProgress();
        }
        manager.ChallengePassedAction(UserCoinManager.GameTypeForCoin.LineLink);
        Player.Frames(2);
        // Unity's == reports a destroyed object as null. Assert.Null would still see the C#
        // reference.
        Assert.True(hub == null);
        Assert.Equal("SliderCarHomeView", WindowManagerV2.GetTopView().Name);
    }
}
