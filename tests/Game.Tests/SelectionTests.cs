using System.Collections.Generic;
using ConnectGame;
using PlumberGame;
using SlideCarGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Finger;

/// <summary>
/// Level selection (the chapter and game views), the stage, chapter and trial-end locks, and the
/// additional-game lock.
/// </summary>
public class SelectionTests
{
    /// <summary>What the starts set up first (the instances, the shared hooks and the sounds), for tests without a start.</summary>
    private static void SetUpShared()
    {
        // Sets up what the starts set up first, so the views shown without a start find these
        // already in place.
        GameSetup.SetUpShared();
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PreloadAndroidNativeSound();
    }

    private static GameObject StartPlumber()
    {
        return Start<TestGameMain>("PlumberGamingView");
    }

    private static GameObject StartConnect()
    {
        return Start<LoadingDate>("ConnectGamingView");
    }

    /// <summary>Taps the view's back button and lets the view opened in its place settle.</summary>
    private static void Back(GameObject view, string backButton)
    {
        Click(view.transform.Find(backButton).GetComponent<Button>());
        Player.Frames(30);
    }

    private static List<LetMeOutGameSelectionItem> GameItems()
    {
        // The tiles come in hierarchy order, so index 0 is the stage's first game and the list
        // always holds 8 tiles.
        return new List<LetMeOutGameSelectionItem>(View("SlideCarSelectGameView").GetComponentsInChildren<LetMeOutGameSelectionItem>());
    }

    /// <summary>The tile's number and the look of its state (the sprite the selection config gives it).</summary>
    private static string Look(LetMeOutGameSelectionItem item)
    {
        // Gives e.g. "1 level_btn_played", with the tile number and the sprite name joined by one
        // space.
        return item.transform.Find("Button/Content/Number").GetComponent<Text>().text + " "
            + item.transform.Find("Button").GetComponent<Image>().sprite.name;
    }

    private static List<LetMeOutStageSelectionItem> StageItems()
    {
        return new List<LetMeOutStageSelectionItem>(View("SlideCarSelectChapterView").GetComponentsInChildren<LetMeOutStageSelectionItem>());
    }

    /// <summary>The progress label of an open stage, else the name of its state icon.</summary>
    private static string StageLook(LetMeOutStageSelectionItem item)
    {
        Transform button = item.transform.Find("Content/Button");
        // Only an open stage shows its progress label (e.g. "0/8"); a locked one falls through to
        // its icon name, e.g. "stage_state_locked".
        if (button.Find("Progress/Label").gameObject.activeSelf)
        {
            return button.Find("Progress/Label").GetComponent<Text>().text;
        }
        return button.Find("StatusIcon").GetComponent<Image>().sprite.name;
    }

    private static void TapStage(int stage)
    {
        Click(StageItems()[stage].transform.Find("Content/Button").GetComponent<Button>());
        // Two frames let the popup or view the tap opens come up.
        Player.Frames(2);
    }

    private static Transform LockAlert(string popupName)
    {
        // The alert's transform is the root that the CoinContainer and VideoContainer paths are
        // found from.
        return View(popupName).GetComponentInChildren<LetMeOutGameLockedAlert>().transform;
    }

    [Fact]
    public void PlumberPassedGameShowsPlayedTheNextPlayableAndBackFromTheLevelOpensItsStage()
    {
        TestWorld.Fresh();
        StartPlumber();
        // Passing the first level marks game 1 played and makes game 2 the playable one.
        PassPlumberLevel();

        // The gaming view's back button is "backButton"; the selection view's is "BackButton".
        Back(View("PlumberGamingView"), "backButton");
        Assert.Equal("SlideCarSelectGameView", WindowManagerV2.GetTopView().Name);
        Assert.Equal("STAGE 1", View("SlideCarSelectGameView").transform.Find("StageLabel").GetComponent<Text>().text);
        // A stage holds 8 games, and only the next unplayed one is playable.
        Assert.Equal(new[] { "1 level_btn_played", "2 level_btn_playing", "3 level_btn_locked", "4 level_btn_locked", "5 level_btn_locked", "6 level_btn_locked", "7 level_btn_locked", "8 level_btn_locked" }, GameItems().ConvertAll(Look));

        // A quick tap (up a frame after down) leaves the played tile as it was, not pressed.
        Transform button = GameItems()[0].transform.Find("Button");
        // The rest position is taken before the press so the release can be compared with it.
        Vector3 rest = button.Find("Content").localPosition;
        ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
        // One frame between down and up makes this a quick tap.
        Player.Frames(1);
        ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
        // Ten frames let any press animation finish before the look is checked.
        Player.Frames(10);
        Assert.Equal(1f, button.Find("Content").localScale.x);
        Assert.Equal(rest.y, button.Find("Content").localPosition.y);

        // A locked game starts nothing; a playable one opens its level.
        Click(GameItems()[2].transform.Find("Button").GetComponent<Button>());
        Player.Frames(2);
        Assert.Equal("SlideCarSelectGameView", WindowManagerV2.GetTopView().Name);
        Click(GameItems()[1].transform.Find("Button").GetComponent<Button>());
        Player.Frames(2);
        Assert.Equal("PlumberGamingView", WindowManagerV2.GetTopView().Name);
        // The level is the zero-based game within the stage: the second tile gives level 1.
        Assert.Equal(1, PlumberGameManager.Instance.curlevel.level);
    }

    [Fact]
    public void ConnectLockedStagePopupTakesThePriceWithEnoughCoinsAndOpensTheShopWithTooFew()
    {
        TestWorld.Fresh();
        StartConnect();
        Back(View("ConnectGamingView"), "backButton");
        Assert.Equal(new[] { "1 level_btn_playing", "2 level_btn_locked", "3 level_btn_locked", "4 level_btn_locked", "5 level_btn_locked", "6 level_btn_locked", "7 level_btn_locked", "8 level_btn_locked" }, GameItems().ConvertAll(Look));

        Back(View("SlideCarSelectGameView"), "BackButton");
        Assert.Equal("SlideCarSelectChapterView", WindowManagerV2.GetTopView().Name);
        // The first stage is open and empty, and the second is locked.
        Assert.Equal(new[] { "0/8", "stage_state_locked" }, StageItems().ConvertAll(StageLook));
        // The stage tiles' spring leaves their content at its full scale on every axis.
        Assert.All(StageItems(), s => Assert.Equal(1f, s.transform.Find("Content").localScale.z));

        TapStage(1);
        Assert.Equal("200", LockAlert("LetMeOutStageLockPopupView").Find("CoinContainer/CoinButton/Value").GetComponent<Text>().text);
        // With 0 coins against the price of 200, the popup gives way to the shop, nothing is taken
        // and the stage stays locked.
        Click(LockAlert("LetMeOutStageLockPopupView").Find("CoinContainer/CoinButton").GetComponent<Button>());
        Assert.True(Player.RunUntil(() => WindowManagerV2.GetTopView().Name == "PurchaseStoreView", 300));
        Assert.Null(View("LetMeOutStageLockPopupView"));
        Assert.Equal(0, InstanceHolder.CoinManager.Coins);
        Assert.True(ConnectGameProgressManager.Instance.IsStageLocked(0, 1));

        // The shop is closed so the next tap lands on the chapter view.
        WindowManagerV2.CloseView(10);
        // 250 coins less the price of 200 leaves the 50 asserted below.
        InstanceHolder.CoinManager.IncreaseCoins(250, "test");
        TapStage(1);
        Click(LockAlert("LetMeOutStageLockPopupView").Find("CoinContainer/CoinButton").GetComponent<Button>());
        Assert.True(Player.RunUntil(() => View("LetMeOutStageLockPopupView") == null, 300));
        // These frames let the chapter view redraw the bought stage.
        Player.Frames(30);
        Assert.Equal(50, InstanceHolder.CoinManager.Coins);
        Assert.Equal(GameCompleteState.playing, ConnectGameProgressManager.Instance.GameState(0, 1, 0));
        Assert.Equal(new[] { "0/8", "0/8" }, StageItems().ConvertAll(StageLook));
        Assert.Equal("SlideCarSelectChapterView", WindowManagerV2.GetTopView().Name);
    }

    [Fact]
    public void PlumberVideoOpensAFreeTrialWhoseLastPassShowsTheTrialEndAlertThatSellsTheStage()
    {
        TestWorld.Fresh();
        StartPlumber();
        Back(View("PlumberGamingView"), "backButton");
        Back(View("SlideCarSelectGameView"), "BackButton");

        TapStage(1);
        // The video button opens the stage as a free trial, not as a purchase.
        Click(LockAlert("LetMeOutStageLockPopupView").Find("VideoContainer/VideoButton").GetComponent<Button>());
        Assert.True(Player.RunUntil(() => View("LetMeOutStageLockPopupView") == null, 300));
        Player.Frames(30);
        Assert.True(StageItems()[1].transform.Find("Content/Button/FreeTrialIcon").gameObject.activeSelf);

        TapStage(1);
        Player.Frames(30);
        Assert.Equal("STAGE 2", View("SlideCarSelectGameView").transform.Find("StageLabel").GetComponent<Text>().text);
        // In a trial the first five games open (tiles 9–13) and the rest stay locked; a tile shows
        // stage × 8 + game + 1, e.g. 1 × 8 + 0 + 1 = 9.
        Assert.Equal(new[] { "9 level_btn_played", "10 level_btn_played", "11 level_btn_played", "12 level_btn_played", "13 level_btn_played", "14 level_btn_locked", "15 level_btn_locked", "16 level_btn_locked" }, GameItems().ConvertAll(Look));
        Click(GameItems()[0].transform.Find("Button").GetComponent<Button>());
        Player.Frames(2);
        Assert.Equal(1, PlumberGameManager.Instance.curlevel.stage);

        // The first four trial passes bring no trial-end alert.
        for (int game = 0; game < 4; game++)
        {
            PassPlumberLevel();
            Assert.Null(View("SysaVoFinishTrialAlert"));
        }
        // The fifth pass, on the last open trial game, brings the alert.
        PassPlumberLevel();
        Assert.True(Player.RunUntil(() => View("SysaVoFinishTrialAlert") != null, 300));
        Player.Frames(2);

        // Too few coins: the shop opens over the alert and nothing is taken.
        InstanceHolder.CoinManager.IncreaseCoins(150, "test");
        Transform alert = View("SysaVoFinishTrialAlert").transform;
        Assert.Equal("200", alert.Find("Container/CoinContainer/CoinButton/Value").GetComponent<Text>().text);
        Click(alert.Find("Container/CoinContainer/CoinButton").GetComponent<Button>());
        Assert.True(Player.RunUntil(() => View("PurchaseStoreView") != null, 300));
        Player.Frames(2);
        Assert.NotNull(View("SysaVoFinishTrialAlert"));
        Assert.Equal(150, InstanceHolder.CoinManager.Coins);
        Assert.Equal(GameCompleteState.future_play, PlumberGameProgressManager.Instance.GameState(0, 1, 5));
        Click(View("PurchaseStoreView").transform.Find("Top/BackButton"));
        Assert.True(Player.RunUntil(() => View("PurchaseStoreView") == null, 300));

        // 150 + 100 = 250, and paying 200 leaves 50.
        InstanceHolder.CoinManager.IncreaseCoins(100, "test");
        Click(alert.Find("Container/CoinContainer/CoinButton").GetComponent<Button>());
        Assert.True(Player.RunUntil(() => View("SysaVoFinishTrialAlert") == null, 300));
        Assert.Equal(50, InstanceHolder.CoinManager.Coins);
        Assert.Equal(GameCompleteState.playing, PlumberGameProgressManager.Instance.GameState(0, 1, 5));
        // Once the stage is bought, its games are no longer trial games.
        Assert.False(PlumberGameProgressManager.Instance.IsFreeTrialGame(0, 1, 0));
    }

    [Fact]
    public void AGameFinishedUnderTheChapterViewRefreshesItsChaptersPage()
    {
        TestWorld.Fresh();
        SetUpShared();
        Player.Frames(1);
        PlumberGameProgressManager progress = PlumberGameProgressManager.Instance;
        // All 8 games of stage 0 are played, so stage 1 shows as open at "0/8".
        for (int game = 0; game < 8; game++)
        {
            progress.DidPlay(0, 0, game);
        }
        WindowManagerV2.ShowView("SlideCarSelectChapterView", 10, true).GetComponent<LetMeOutChapterSelectionView>().GameSelection = progress;
        Player.Frames(30);
        Assert.Equal("0/8", StageLook(StageItems()[1]));

        // A game played while the view is open updates its label without reopening the view.
        progress.DidPlay(0, 1, 0);
        Player.Frames(2);
        Assert.Equal("1/8", StageLook(StageItems()[1]));
    }

    [Fact]
    public void ClosingTheTrialEndAlertAfterAStartInTheTrialOpensTheChapterView()
    {
        TestWorld.Fresh();
        PlumberGameProgressManager progress = PlumberGameProgressManager.Instance;
        // The true opens stage 1 as a trial, which is why it is still a trial at the end.
        progress.UnlockStagePermanently(0, 1, true);
        for (int game = 0; game < 12; game++)
        {
            // game / 8 and game % 8 spread 12 plays over stage 0 (games 0–7) and stage 1 (games
            // 0–3).
            progress.DidPlay(0, game / 8, game % 8);
        }
        StartPlumber();
        // The start resumes at the first unplayed game, stage 1 game 4.
        Assert.Equal(4, PlumberGameManager.Instance.curlevel.level);

        // Game 4 is the fifth and last trial game, so passing it brings the trial-end alert.
        PassPlumberLevel();
        Assert.True(Player.RunUntil(() => View("SysaVoFinishTrialAlert") != null, 300));
        Player.Frames(2);
        // Closing without buying leaves the level and returns to the chapter view.
        Click(View("SysaVoFinishTrialAlert").transform.Find("Container/CloseButton").GetComponent<Button>());
        Assert.True(Player.RunUntil(() => View("SysaVoFinishTrialAlert") == null, 300));
        Assert.Equal("SlideCarSelectChapterView", WindowManagerV2.GetTopView().Name);
        Assert.Null(View("PlumberGamingView"));
        Assert.True(progress.IsFreeTrialStage(0, 1));
    }

    [Fact]
    public void SlideCarChapterPageLockAlertUnlocksTheChapterForItsPrice()
    {
        TestWorld.Fresh();
        SetUpShared();
        Player.Frames(1);
        SlideCarGameProgressManager.Instance.InitData();
        InstanceHolder.CoinManager.IncreaseCoins(600, "test");
        WindowManagerV2.ShowView("SlideCarSelectChapterView", 10, true).GetComponent<LetMeOutChapterSelectionView>().GameSelection = SlideCarGameProgressManager.Instance;
        Player.Frames(30);

        Transform chapterList = View("SlideCarSelectChapterView").transform.Find("ChapterList");
        // The chapter lock alert sits in the chapter list, not in a popup.
        LetMeOutGameLockedAlert alert = chapterList.GetComponentInChildren<LetMeOutGameLockedAlert>();
        Assert.NotNull(alert);
        // 600 coins less the price of 500 leaves the 100 asserted below.
        Assert.Equal("500", alert.transform.Find("CoinContainer/CoinButton/Value").GetComponent<Text>().text);
        Click(alert.transform.Find("CoinContainer/CoinButton").GetComponent<Button>());
        Player.Frames(2);

        Assert.Equal(100, InstanceHolder.CoinManager.Coins);
        Assert.False(SlideCarGameProgressManager.Instance.IsChapterLocked(1));
        Assert.Null(chapterList.GetComponentInChildren<LetMeOutGameLockedAlert>());
    }

    [Fact]
    public void GlobalIndexAndNextGameRollOverStagesAndChaptersAndStopAtTheLastGame()
    {
        TestWorld.Fresh();
        SlideCarGameProgressManager manager = SlideCarGameProgressManager.Instance;
        manager.InitData();

        // Index = chapter × 16 + stage × 8 + game, e.g. 0 + 8 + 2 = 10, and (1, 1, 7) gives 16 + 8
        // + 7 = 31, the last game.
        Assert.Equal(10, manager.GameGlobalIndex(0, 1, 2));
        Assert.Equal(31, manager.GameGlobalIndex(1, 1, 7));
        GameSelectionInfo next = manager.NextGameInfo(0, 0, 7);
        Assert.Equal((0, 1, 0), (next.Chapter, next.Stage, next.Game));
        next = manager.NextGameInfo(0, 1, 7);
        Assert.Equal((1, 0, 0), (next.Chapter, next.Stage, next.Game));
        // The last game has no next game and returns itself.
        next = manager.NextGameInfo(1, 1, 7);
        Assert.Equal((1, 1, 7), (next.Chapter, next.Stage, next.Game));

        Assert.Equal(GameCompleteState.playing, manager.GameState(0));
        Assert.Equal(GameCompleteState.future_play, manager.GameState(8));
        // An index past the last game (31) reads as played.
        Assert.Equal(GameCompleteState.played, manager.GameState(32));
    }

    [Fact]
    public void LockHelpersOpenOnlyTheFirstStageAndAChapterTrialKeepsItsNextStageFromBeingBought()
    {
        TestWorld.Fresh();
        SlideCarGameProgressManager manager = SlideCarGameProgressManager.Instance;
        manager.InitData();

        Assert.False(manager.IsStageLocked(0, 0));
        Assert.True(manager.IsStageLocked(0, 1));
        Assert.True(manager.CanUnlockStage(0, 1));
        // A stage of a locked chapter cannot be bought.
        Assert.False(manager.CanUnlockStage(1, 0));
        Assert.True(manager.CanUnlockChapter(1));
        Assert.False(manager.IsFreeTrialStage(0, 0));

        // The true opens chapter 1 as a trial, so its first stage becomes a free trial stage.
        manager.UnlockChapterPermanently(1, true);
        Assert.False(manager.IsChapterLocked(1));
        Assert.True(manager.IsFreeTrialStage(1, 0));
        // While stage (1, 0) is a trial, the stage after it cannot be bought; the trial stage
        // itself can.
        Assert.False(manager.CanUnlockStage(1, 1));
        Assert.True(manager.CanUnlockStage(1, 0));
    }

    [Fact]
    public void AdditionalGamesUnlockAtTheirThresholdOfLevelsFinishedAcrossTheGames()
    {
        TestWorld.Fresh();
        GamesLockManager locks = GamesLockManager.Instance;
        Assert.Equal(50, locks.UnLockAdditionalGameNeedGameCount(LetMeOutGameSerial.SlideCarGame));
        Assert.Equal(100, locks.UnLockAdditionalGameNeedGameCount(LetMeOutGameSerial.LineLink));
        Assert.Equal(50, locks.UnLockAdditionalGameNeedGameCount(LetMeOutGameSerial.Plumber));
        Assert.True(locks.IsAdditionalGameLocked(LetMeOutGameSerial.SlideCarGame));

        var misc = GiftClient.GiftConfigCache.Instance.RemoteConfig.misc_config;
        // "2,3" lowers the SlideCar threshold to 2 and the LineLink one to 3.
        misc.new_game_unlock_level_limited = "2,3";
        // The count runs across the games: one Plumber level and one Connect level make the 2 that
        // SlideCar needs.
        PlumberGameProgressManager.Instance.DidPlay(0, 0, 0);
        ConnectGameProgressManager.Instance.DidPlay(0, 0, 0);
        Assert.False(locks.IsAdditionalGameLocked(LetMeOutGameSerial.SlideCarGame));
        Assert.True(locks.IsAdditionalGameLocked(LetMeOutGameSerial.LineLink));
        SlideCarGameProgressManager.Instance.DidPlay(0, 0, 0);
        Assert.False(locks.IsAdditionalGameLocked(LetMeOutGameSerial.LineLink));

        // A list that does not parse puts LineLink back to its default of 100, so the 3 levels
        // played no longer open it.
        misc.new_game_unlock_level_limited = "2,x";
        Assert.Equal(100, locks.UnLockAdditionalGameNeedGameCount(LetMeOutGameSerial.LineLink));
        Assert.True(locks.IsAdditionalGameLocked(LetMeOutGameSerial.LineLink));
        // This opens LineLink although its threshold stays at 100.
        misc.new_game_appear_level_limited = 1;
        Assert.False(locks.IsAdditionalGameLocked(LetMeOutGameSerial.LineLink));
    }

    [Fact]
    public void GameLockPopupUnlocksTheGameForItsPriceOrOpensTheShop()
    {
        TestWorld.Fresh();
        SetUpShared();
        Player.Frames(1);
        // The 50 is the level shown in the body as "Lv 50".
        WindowManagerV2.ShowView("GameLockPopupView").GetComponent<GameLockPopupView>().SetLockedStage(50, UserCoinManager.GameTypeForCoin.SliderCar);
        Player.Frames(2);
        Click(LockAlert("GameLockPopupView").Find("CoinContainer/CoinButton").GetComponent<Button>());
        // With no coins the shop opens and the game stays locked.
        Assert.True(Player.RunUntil(() => WindowManagerV2.GetTopView().Name == "PurchaseStoreView", 300));
        Assert.True(GamesLockManager.Instance.IsAdditionalGameLocked(LetMeOutGameSerial.SlideCarGame));

        InstanceHolder.CoinManager.IncreaseCoins(1000, "test");
        WindowManagerV2.ShowView("GameLockPopupView").GetComponent<GameLockPopupView>().SetLockedStage(50, UserCoinManager.GameTypeForCoin.SliderCar);
        Player.Frames(2);
        Assert.Contains("Lv 50", LockAlert("GameLockPopupView").Find("Body").GetComponent<Text>().text);
        Click(LockAlert("GameLockPopupView").Find("CoinContainer/CoinButton").GetComponent<Button>());
        Assert.True(Player.RunUntil(() => View("GameLockPopupView") == null, 300));
        // The unlock takes all 1000 coins.
        Assert.Equal(0, InstanceHolder.CoinManager.Coins);
        Assert.False(GamesLockManager.Instance.IsAdditionalGameLocked(LetMeOutGameSerial.SlideCarGame));
    }
}
