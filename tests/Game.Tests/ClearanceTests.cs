using System.Reflection;
using ConnectGame;
using GiftClient;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Finger;

/// <summary>
/// The clearance screen with its chest, the luck draw, and the rate prompt.
/// </summary>
public class ClearanceTests
{
    /// <summary>
    /// GetField on the runtime type sees no private field of a base class. A wrong or inherited
    /// name therefore ends in a NullReferenceException.
    /// </summary>
    private static Button ButtonOf(object owner, string field)
    {
        return (Button)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }

    /// <summary>Waits until the button is shown and can be tapped, then taps it.</summary>
    private static void TapWhenShown(Button button)
    {
        // Fails here if the button never becomes visible and interactable within RunUntil's limit.
        Assert.True(Player.RunUntil(() => button.gameObject.activeInHierarchy && button.interactable));
        Click(button);
    }

    private static ConnectGamingView StartConnect()
    {
        return Start<LoadingDate>("ConnectGamingView").GetComponent<ConnectGamingView>();
    }

    private static string LevelLabel(ConnectGamingView view)
    {
        return view.transform.Find("levelTxt").GetComponent<Text>().text;
    }

    /// <summary>Draws every line of the level's solution and waits for the clearance screen.</summary>
    private static SlideCarGameClearance Pass(ConnectGamingView view)
    {
        DrawSolution(view.Gamearea, keepFirstBlockPerIndex: true);
        Assert.True(Player.RunUntil(() => View("SlideCarGameClearanceView") != null));
        return View("SlideCarGameClearanceView").GetComponent<SlideCarGameClearance>();
    }

    /// <summary>Opens the full chest of the clearance screen and waits until the drawn prize can be taken.</summary>
    private static Transform OpenChest(SlideCarGameClearance clearance)
    {
        TapWhenShown(ButtonOf(clearance, "openChestBtn"));
        Transform draw = View("SysaVoLuckDrawView").transform;
        Assert.True(Player.RunUntil(() => draw.Find("RewardRoot").childCount > 0 && draw.Find("CloseButton").GetComponent<Button>().interactable));
        return draw;
    }

    private static int Prize(Transform draw)
    {
        return draw.Find("RewardRoot").GetComponentInChildren<SuperScrollView.ListItem>().mRewardModel.RewardCoins;
    }

    [Fact]
    public void PassingLevelsFillsTheChestWhoseLuckDrawPaysItsPrizeOnCloseAndNextLevelFollows()
    {
        TestWorld.Fresh();
        ConnectGamingView view = StartConnect();

        SlideCarGameClearance clearance = Pass(view);
        // Offline the double-reward video is not offered: asked to play, it answers at once and is not left playing.
        VideoDoubleRewardControl doubleReward = clearance.GetComponent<VideoDoubleRewardControl>();
        bool? played = null;
        doubleReward.PlayVideo(null, (success, reward) => played = success);
        Assert.False(played);
        Assert.False(doubleReward.InPlayMode);
        TapWhenShown(ButtonOf(clearance, "nextGameBtn"));
        // One passed game of the two the first chest needs: 1 / 2 = 0.5.
        Assert.Equal(0.5f, clearance.GetComponentInChildren<Slider>().value);
        Assert.Equal("50%", clearance.GetComponentInChildren<Slider>().GetComponentInChildren<Text>().text);
        Player.Frames(2);
        Assert.Equal("Lv. 2", LevelLabel(view));

        clearance = Pass(view);
        Transform draw = OpenChest(clearance);
        // The second pass fills the chest: 2 / 2 = 1.
        Assert.Equal(1f, clearance.GetComponentInChildren<Slider>().value);
        int prize = Prize(draw);
        Assert.Equal(50, prize);
        Click(draw.Find("CloseButton").GetComponent<Button>());
        Player.Frames(4);

        // A fresh world starts with no coins, so the balance is exactly the prize paid on close.
        Assert.Equal(prize, InstanceHolder.CoinManager.Coins);
        Assert.Null(View("SysaVoLuckDrawView"));
        Assert.Null(View("SlideCarGameClearanceView"));
        Assert.Equal("Lv. 3", LevelLabel(view));
        Assert.Equal(0f, OpenChestManager.Instance.CurrentOpenChestProgress);
    }

    [Fact]
    public void TheLuckDrawsVideoPaysTwiceThePrizeOnce()
    {
        TestWorld.Fresh();
        // One game is already counted, so a single pass fills the two-game chest.
        PlayerPrefs.SetInt("CarPuzzleGamesPlayedForCurrentChestKey", 1);
        ConnectGamingView view = StartConnect();
        Transform draw = OpenChest(Pass(view));
        int prize = Prize(draw);

        Click(draw.Find("VideoButtonContainer/PlayVideoButton").GetComponent<Button>());
        Player.Frames(30);

        // The total is 2 × prize, so leaving through the video does not pay the plain prize as
        // well.
        Assert.Equal(2 * prize, InstanceHolder.CoinManager.Coins);
        Assert.Null(View("SysaVoLuckDrawView"));
        Assert.Equal("Lv. 2", LevelLabel(view));
    }

    [Fact]
    public void ChestNeedsTheConfiguredGamesAndStartsOverWhenOpened()
    {
        TestWorld.Fresh();
        OpenChestManager chest = OpenChestManager.Instance;
        chest.DidFinishGameForCurrentChest();
        Assert.Equal(0.5f, chest.CurrentOpenChestProgress);
        chest.DidFinishGameForCurrentChest();
        Assert.Equal(1f, chest.CurrentOpenChestProgress);

        chest.DidOpenChest();
        Assert.Equal(0f, chest.CurrentOpenChestProgress);
        // The first chest needs 2 games by default and the one after it needs 4.
        Assert.Equal(4, chest.GamesNeededForOpeningCurrentChest);

        // The remote list replaces the defaults; past its end its last value holds. What is kept
        // is read back by a new manager.
        var config = new GiftRemoteConfig();
        config.misc_config.open_chest_needed_games = "3";
        GiftConfigCache.Instance.ReloadConfig(config);
        // Counts one game under the reloaded config. The new manager must find both the value 3
        // and that game in storage.
        chest.DidFinishGameForCurrentChest();
        var restarted = new OpenChestManager();
        Assert.Equal(3, restarted.GamesNeededForOpeningCurrentChest);
        Assert.Equal(1, restarted.GamePlayedForCurrentChest);
    }

    [Fact]
    public void TheRatePromptComesOnceAfterFiveNewLevelsAndKeepsTheThumb()
    {
        TestWorld.Fresh();
        var rate = new LetMeOutRateManager();
        // Four new levels, so the pass below is the fifth.
        for (int i = 0; i < 4; i++)
        {
            rate.DidPassANewLevel();
        }
        Assert.False(rate.CanShowLikeAlert());
        ConnectGamingView view = StartConnect();

        SlideCarGameClearance clearance = Pass(view);
        TapWhenShown(ButtonOf(clearance, "nextGameBtn"));
        Player.Frames(2);
        GameObject alert = View("SysaVoLikeUsAlert");
        Assert.NotNull(alert);
        // Once shown, the prompt is not offered again.
        Assert.False(LetMeOutRateManager.Instance.CanShowLikeAlert());

        Click(alert.transform.Find("Container/ThumbUpButton").GetComponent<Button>());
        // The thumb is stored as 1 as soon as it is tapped, before the prompt is closed.
        Assert.Equal(1, PlayerPrefs.GetInt("lmo_rate_thumb"));
        Click(alert.transform.Find("Container/CloseButton").GetComponent<Button>());
        Assert.True(Player.RunUntil(() => View("SysaVoLikeUsAlert") == null, 300));
    }
}
