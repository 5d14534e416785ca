using System.Collections.Generic;
using System.Reflection;
using ConnectGame;
using GiftClient;
using GiftUnityIAP;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Finger;

/// <summary>
/// Coins, hints, the shop, membership, rewarded videos and the watch-videos-for-no-ads privilege.
/// </summary>
public class CoinsTests
{
    /// <summary>
    /// Null when the view is not shown, so its absence can be asserted.
    /// </summary>
    private static Transform View(string name)
    {
        GameObject go = Finger.View(name);
        return go == null ? null : go.transform;
    }

    private static void SetUpShared()
    {
        GameSetup.SetUpShared();
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PreloadAndroidNativeSound();
        Player.Frames(1);
    }

    private static ConnectGamingView StartConnect()
    {
        return Start<LoadingDate>("ConnectGamingView").GetComponent<ConnectGamingView>();
    }

    private static int Coins
    {
        get { return InstanceHolder.CoinManager.Coins; }
    }

    /// <summary>
    /// The alert comes after the given number of interstitials and asks for 3 videos. 30 is the
    /// ad-free time in minutes, which is 1800 seconds as the last test checks.
    /// </summary>
    private static void EnableAdPrivilege(int interstitials)
    {
        var config = new GiftRemoteConfig();
        config.misc_config.remove_ads_by_video = new LetMeConfigInterstitialsPrivilegeConfig()
        {
            enable = true, interstitial_imp_limit = interstitials, need_watch_video_times = 3, get_no_ads_time_limited = 30
        };
        GiftConfigCache.Instance.ReloadConfig(config);
    }

    [Fact]
    public void CoinsSurviveARestart()
    {
        TestWorld.Fresh();
        var coins = new UserCoinManager();
        coins.IncreaseCoins(150, "test");
        coins.DecreaseCoins(40);

        // A restart keeps the stored balance: 150 - 40 = 110.
        Player.Reset();

        Assert.Equal(110, new UserCoinManager().Coins);
    }

    [Fact]
    public void HintPriceRisesWithEachHintOfAGameUntilALevelOfItIsPassed()
    {
        TestWorld.Fresh();
        var coins = new UserCoinManager();
        var plumber = new HintUsageModel() { Game = UserCoinManager.GameTypeForCoin.Plumber };
        var dailyPlumber = new HintUsageModel() { Game = UserCoinManager.GameTypeForCoin.Plumber, GameplayType = UserCoinManager.GameplayTypeForCoin.DailyChallenge };
        // A hint starts at 20, and each hint of the same game adds 10, so two hints make it 40.
        Assert.Equal(20, coins.HintPrice(plumber));

        coins.DidUseHint(plumber);
        coins.DidUseHint(plumber);
        Assert.Equal(40, coins.HintPrice(plumber));
        // The daily challenge of the same game keeps its own count.
        Assert.Equal(20, coins.HintPrice(dailyPlumber));

        coins.ResetHintPriceAfterLevelPassed(plumber);
        Assert.Equal(20, coins.HintPrice(plumber));
    }

    [Fact]
    public void RewardVideosPayARisingAmountFiveTimesADay()
    {
        TestWorld.Fresh();
        var coins = new UserCoinManager();
        var paid = new List<int>();
        while (coins.CanWatchRewardVideo())
        {
            paid.Add(coins.GetReward());
            coins.DidGotReward();
        }
        // Each reward is 10 more than the last, starting from 20, and a day allows five.
        Assert.Equal(new[] { 20, 30, 40, 50, 60 }, paid);

        // The count kept is of another day.
        PlayerPrefs.SetString("reward_video_day_key", "20000101");
        // A stored day other than today resets the count and the amount to 20.
        Assert.True(coins.CanWatchRewardVideo());
        Assert.Equal(20, coins.GetReward());
    }

    [Fact]
    public void AHintTakesItsPriceAndWithTooFewCoinsTheHintViewsVideoGivesIt()
    {
        TestWorld.Fresh();
        ConnectGamingView view = StartConnect();
        Button hint = (Button)typeof(ConnectGamingView).GetField("hintButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
        InstanceHolder.CoinManager.IncreaseCoins(45, "test");
        // A Slide Car hint raises Slide Car's price, not Connect's.
        InstanceHolder.CoinManager.DidUseHint(new HintUsageModel() { Game = UserCoinManager.GameTypeForCoin.SliderCar });

        hint.onClick.Invoke();
        // The first Connect hint costs 20: 45 - 20 = 25.
        Assert.Equal(25, Coins);
        Assert.Equal(1, ConnectGamingView.HintsUsed);

        // The next hint costs 30.
        hint.onClick.Invoke();
        // 30 is more than the 25 left, so the hint view opens and no hint is used.
        Player.Frames(1);
        Transform alert = View("SysaVoHintView");
        Assert.NotNull(alert);
        Assert.Equal(1, ConnectGamingView.HintsUsed);

        Click(alert.Find("Container/WatchVideoButton"));
        Assert.True(Player.RunUntil(() => View("SysaVoHintView") == null, 300));
        Assert.Equal(2, ConnectGamingView.HintsUsed);
        // The video gives the hint without touching the coins.
        Assert.Equal(25, Coins);
    }

    [Fact]
    public void HintsGoToVipFirstThenFreeHintsThenCoins()
    {
        TestWorld.Fresh();
        SetUpShared();
        HintDataManager hints = HintDataManager.Instance;
        var model = new HintUsageModel() { Game = UserCoinManager.GameTypeForCoin.SliderCar };
        hints.AddFreeHints(1);
        InstanceHolder.CoinManager.IncreaseCoins(100, "test");

        hints.UseHintByCoins(model);
        // While a free hint is in stock, even the coin path leaves the 100 coins untouched.
        Assert.Equal(100, Coins);
        hints.UseFreeHint(model);
        Assert.Equal(0, hints.CurrentFreeHintCount());
        hints.UseHintByCoins(model);
        // This hint is paid: 100 - 30 = 70.
        Assert.Equal(70, Coins);

        GiftIAPController.TestPaysNextPurchase = true;
        MonoSingleton<PurchaseManager>.Instance.OnClickPurchase("subscription_vipweek", null);
        Player.Frames(2);
        Assert.True(hints.CanUseVipHint());
        hints.AddFreeHints(1);
        hints.UseFreeHint(model);
        hints.UseHintByCoins(model);
        // As a VIP both calls take the VIP hint, so the free hint stays and no coins go.
        Assert.Equal(1, hints.CurrentFreeHintCount());
        Assert.Equal(70, Coins);

        // Listeners are told the new count, as when a hint is used.
        int told = 0;
        hints.HintsDidUpdate += count => told = count;
        hints.AddFreeHints(2);
        // The total count is passed (1 + 2 = 3), not the number added.
        Assert.Equal(3, told);
    }

    [Fact]
    public void ShopListsTheLocalPacksRefusesAPurchaseAndItsVideoRowAddsCoins()
    {
        TestWorld.Fresh();
        SetUpShared();
        SysaVo.PurchaseStoreView.ShowShopView("click_home_page_add_coins");
        Player.Frames(2);

        Transform shop = View("PurchaseStoreView");
        var rows = shop.GetComponentsInChildren<SysaVo.PurchaseStoreItem>();
        // Five rows. The first is the video row, whose only button is the video button.
        Assert.Equal(5, rows.Length);
        Assert.True(rows[0].transform.Find("VideoBtnContainer").gameObject.activeSelf);
        Assert.Equal("VideoButton", Assert.Single(rows[0].GetComponentsInChildren<Button>()).name);
        Assert.Equal("$ 0.99", rows[1].GetComponentInChildren<Button>().GetComponentInChildren<Text>().text);
        Assert.Equal("+200", rows[1].transform.Find("CoinCount").GetComponent<Text>().text);
        Assert.Equal("+5", shop.Find("ScrollView/Content/GiftBag/HintCount").GetComponent<Text>().text);

        // No test payment is set, so the purchase is refused after a loading alert and no coins
        // come.
        Click(rows[1].GetComponentInChildren<Button>());
        Assert.NotNull(View("LetMeOutLoadingAlert"));
        Player.Frames(2);
        Assert.Null(View("LetMeOutLoadingAlert"));
        Assert.Equal(0, Coins);

        Click(rows[0].transform.Find("VideoBtnContainer/VideoButton"));
        Player.Frames(2);
        // The video row pays the day's first reward-video amount, 20.
        Assert.Equal(20, Coins);

        Click(shop.Find("Top/BackButton"));
        Player.Frames(1);
        Assert.Null(View("PurchaseStoreView"));
    }

    [Fact]
    public void APaidPurchaseCreditsItsCoinsAndHints()
    {
        TestWorld.Fresh();
        SetUpShared();
        SysaVo.PurchaseStoreView.ShowShopView("click_home_page_add_coins");
        Player.Frames(2);

        GiftIAPController.TestPaysNextPurchase = true;
        // The gift bag adds 500 coins and 5 free hints.
        Click(View("PurchaseStoreView").Find("ScrollView/Content/GiftBag/BuyButton"));
        Player.Frames(2);

        Assert.Equal(500, Coins);
        Assert.Equal(5, HintDataManager.Instance.CurrentFreeHintCount());
    }

    [Fact]
    public void LeavingTheShopOfAnUnlockWithNothingBoughtOffersCoinsForAVideo()
    {
        TestWorld.Fresh();
        StartConnect();
        SysaVo.PurchaseStoreView.ShowShopView("click_unlock_line_link_stage_by_coins");
        Player.Frames(2);

        Click(View("PurchaseStoreView").Find("Top/BackButton"));
        Player.Frames(2);
        Transform alert = View("SysaVoWatchVideoForCoinAlert");
        // Offered only when leaving an unlock's shop with nothing bought, and it pays 20 coins.
        Assert.Equal("+20", alert.Find("Container/CoinCount").GetComponent<Text>().text);

        Click(alert.Find("Container/PlayButton"));
        Assert.True(Player.RunUntil(() => View("SysaVoWatchVideoForCoinAlert") == null, 300));
        Assert.Equal(20, Coins);
    }

    [Fact]
    public void TheRemoveAdsOfferLeadsToMembershipWhereSubscribingIsRefusedAndVipStaysOff()
    {
        TestWorld.Fresh();
        SetUpShared();
        MonoSingleton<PurchaseManager>.Instance.InitPurchaseData();
        Player.Frames(1);
        WindowManagerV2.ShowView("SysaVoRemoveAdsAlert", 10, false);
        Player.Frames(1);

        Click(View("SysaVoRemoveAdsAlert").Find("Container/UnlockButton"));
        Assert.True(Player.RunUntil(() => View("MembershipView_Week") != null, 300));
        Player.Frames(1);
        // The first tap is refused because no test payment is set.
        Click(View("MembershipView_Week").Find("WeekButton"));
        Player.Frames(2);

        Assert.False(MonoSingleton<PurchaseManager>.Instance.Is_Vip);
        Assert.NotNull(View("MembershipView_Week"));

        // A purchase the test pays makes a member, who is shown the success view from then on.
        GiftIAPController.TestPaysNextPurchase = true;
        Click(View("MembershipView_Week").Find("WeekButton"));
        Player.Frames(2);
        Assert.True(MonoSingleton<PurchaseManager>.Instance.Is_Vip);
        Assert.Null(View("MembershipView_Week"));
        MemberShipView.ShowMemberShipView(MemberShipView.MembershipShowPosition.in_game, "test", "test");
        Assert.NotNull(View("MembershipSuccessView"));
        Player.Frames(1);
        Click(View("MembershipSuccessView").Find("CloseButton"));
        Player.Frames(1);
        Assert.Null(View("MembershipSuccessView"));
    }

    [Fact]
    public void ThreeVideosInThePrivilegeAlertStartTheAdFreeCountdown()
    {
        TestWorld.Fresh();
        EnableAdPrivilege(1);
        // With a limit of 1, one interstitial already marked makes the alert show when the game
        // starts.
        LetMeOutInterstitialsPrivilegeManager.Instance.MarkImpressionOfInterstitials();
        StartConnect();
        Transform alert = View("LetMeOutAdsPrivilegeProgressAlert");
        Assert.NotNull(alert);
        Player.Frames(1);
        Assert.Equal("0/3", alert.Find("Container/Progress/Text").GetComponent<Text>().text);

        WatchThreeVideos(alert);

        Assert.True(Player.RunUntil(() => LetMeOutInterstitialsPrivilegeManager.Instance.ShouldBeFreeOfAds(), 300));
        Assert.Null(View("LetMeOutAdsPrivilegeProgressAlert"));
    }

    [Fact]
    public void TheDailyPlumbersPrivilegeAlertAlsoStartsTheCountdown()
    {
        TestWorld.Fresh();
        EnableAdPrivilege(1);
        Start<TestGameMain>("PlumberGamingView");
        var alert = WindowManagerV2.ShowView("LetMeOutAdsPrivilegeProgressAlert", 10, false).GetComponent<LetMeOutAdsPrivilegeProgressAlert>();
        alert.game = "daily_puzzle" + "plumber_pipe";
        Player.Frames(1);

        WatchThreeVideos(alert.transform);

        Assert.True(Player.RunUntil(() => LetMeOutInterstitialsPrivilegeManager.Instance.ShouldBeFreeOfAds(), 300));
    }

    [Fact]
    public void PrivilegeAlertComesAtTheInterstitialCountAndThreeVideosGiveHalfAnHourFreeOfAds()
    {
        TestWorld.Fresh();
        EnableAdPrivilege(2);
        var privilege = LetMeOutInterstitialsPrivilegeManager.Instance;

        privilege.MarkImpressionOfInterstitials();
        // With a limit of 2, the first impression brings no alert and the second does.
        Assert.False(privilege.ShouldPopPrivilegeAlert());
        privilege.MarkImpressionOfInterstitials();
        Assert.True(privilege.ShouldPopPrivilegeAlert());
        // The video task has begun: no second alert.
        Assert.False(privilege.ShouldPopPrivilegeAlert());

        privilege.MarkImpressionOfVideoAd();
        privilege.MarkImpressionOfVideoAd();
        privilege.MarkAdPrivilegeQualified("test");
        // Two of the three videos are not enough.
        Assert.False(privilege.ShouldBeFreeOfAds());
        privilege.MarkImpressionOfVideoAd();
        privilege.MarkAdPrivilegeQualified("test");
        Assert.True(privilege.ShouldBeFreeOfAds());
        // The lower bound leaves room for time passing during the test.
        Assert.InRange(privilege.GetAdPrivilegeLeftTimeSeconds(), 1790, 1800);

        // Half an hour and a second later the ads are back.
        PlayerPrefs.SetString("lmo_interstitials_privilege_start_time", (TimeUtils.GetCurrentUTSeconds() - 1801).ToString());
        // A new manager reads the backdated start from storage.
        Assert.False(new LetMeOutInterstitialsPrivilegeManager().ShouldBeFreeOfAds());
    }
}
