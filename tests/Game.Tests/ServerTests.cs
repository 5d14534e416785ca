using System;
using System.Text.RegularExpressions;
using GameServerStandIn;
using GiftClient;
using GiftUnityNetwork;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Finger;

public class ServerTests
{
    /// <summary>
    /// The finally stops the server and clears GIFT_SERVER_URL even when an assertion throws, so a
    /// later test runs with no server.
    /// </summary>
    private static void WithServer(ServerSettings settings, Action test)
    {
        Environment.SetEnvironmentVariable("GIFT_SERVER_URL", Server.Start(0, settings));
        try
        {
            test();
        }
        finally
        {
            Server.Stop();
            Environment.SetEnvironmentVariable("GIFT_SERVER_URL", null);
        }
    }

    [Fact]
    public void LoginAgainstTheServerFillsUserAndConfigCaches()
    {
        TestWorld.Fresh();
        // 7 replaces the default of 5, and "1,2" is read back as the list [1, 2].
        ServerSettings settings = new ServerSettings { free_trial_unlock_levels = 7, open_chest_needed_games = "1,2" };
        WithServer(settings, () =>
        {
            LoginAPOutput answer = null;
            NetworkError error = null;
            Client.Login(output => answer = output, e => error = e);
            // The wait ends on either callback, so a failed call ends it instead of running on.
            WaitFor(() => answer != null || error != null);

            Assert.Null(error);
            GiftUserInfoCache users = Singleton<GiftUserInfoCache>.Instance;
            Assert.False(string.IsNullOrEmpty(users.CurrentUser.user_id));
            GiftRemoteConfig config = Singleton<GiftConfigCache>.Instance.RemoteConfig;
            Assert.Equal(7, config.misc_config.free_trial_unlock_levels);
            Assert.Equal(new[] { 1, 2 }, config.misc_config.GamesNeededForOpenChest());
            Assert.True(config.switchers_config.show_restore.enable);

            // The same device signs in as the same user.
            string userId = users.CurrentUser.user_id;
            // answer is reset so the wait below waits for the ChangeUT answer.
            answer = null;
            Client.ChangeUT("tester", output => answer = output, e => error = e);
            WaitFor(() => answer != null || error != null);
            Assert.Null(error);
            Assert.Equal(userId, users.CurrentUser.user_id);
            Assert.Equal("tester", users.CurrentUser.ut);
        });
    }

    [Fact]
    public void TheStartSignsInMakesTheTasksAndAnnouncesASuccessfulSignIn()
    {
        TestWorld.Fresh();
        WithServer(new ServerSettings(), () =>
        {
            bool? signedIn = null;
            Action<string, bool> announced = (scene, success) => signedIn = success;
            // The handler is added before GameSetup is created so the announcement cannot be
            // missed; the finally removes it from the static event.
            GameSetup.WillIntoMainScene += announced;
            try
            {
                new GameObject("GameSetup").AddComponent<GameSetup>();
                WaitFor(() => signedIn != null);
            }
            finally
            {
                GameSetup.WillIntoMainScene -= announced;
            }

            Assert.True(signedIn.Value);
            Assert.False(string.IsNullOrEmpty(Singleton<GiftUserInfoCache>.Instance.CurrentUser.user_id));
            Assert.NotEmpty(MonoSingleton<TaskEvent.TaskManager>.Instance.TaskList);
            // After a sign-in the home view opens.
            WaitFor(() => WindowManagerV2.GetTopView() != null && WindowManagerV2.GetTopView().Name == "SliderCarHomeView");
        });
    }

    [Fact]
    public void WithoutServerEveryCallFailsAndTheDefaultsStay()
    {
        TestWorld.Fresh();
        NetworkError error = null;
        bool succeeded = false;
        Client.Login(output => succeeded = true, e => error = e);
        WaitFor(() => error != null);

        Assert.False(succeeded);
        // With no server URL set, the call fails with NoServer and the caches keep their defaults.
        Assert.Equal(NetworkError.NoServer, error.code);
        Assert.Equal(string.Empty, Singleton<GiftUserInfoCache>.Instance.CurrentUser.user_id);
        GiftRemoteConfig config = Singleton<GiftConfigCache>.Instance.RemoteConfig;
        Assert.NotNull(config.iap_config);
        Assert.NotNull(config.bonus_config);
        Assert.Equal(5, config.misc_config.free_trial_unlock_levels);
        Assert.Null(config.misc_config.GamesNeededForOpenChest());
        Assert.Null(config.switchers_config.click_replacement);

        // A partial config from the server leaves no part null.
        Singleton<GiftConfigCache>.Instance.ReloadConfig(new GiftRemoteConfig { misc_config = null, switchers_config = null });
        Assert.NotNull(Singleton<GiftConfigCache>.Instance.RemoteConfig.misc_config);
        Assert.NotNull(Singleton<GiftConfigCache>.Instance.RemoteConfig.switchers_config);
    }

    [Fact]
    public void CoinsChangeOnTheServerAndAReceiptIsNeverCredited()
    {
        TestWorld.Fresh();
        WithServer(new ServerSettings(), () =>
        {
            bool signedIn = false;
            Client.Login(output => signedIn = true, e => { });
            WaitFor(() => signedIn);
            GiftUserInfo user = Singleton<GiftUserInfoCache>.Instance.CurrentUser;
            // A user on default settings starts with 0 coins.
            Assert.Equal(0, user.coins);

            bool done = false;
            Client.WatchVideoForBonus(30, output => done = true, e => { });
            WaitFor(() => done);
            // The video bonus adds 30 coins, and deducting 10 leaves 20.
            Assert.Equal(30, user.coins);

            done = false;
            Client.DeductCoins(10, "unlock_stage", output => done = true, e => { });
            WaitFor(() => done);
            Assert.Equal(20, user.coins);

            NetworkError error = null;
            Client.DeductCoins(100, "unlock_game", output => done = false, e => error = e);
            WaitFor(() => error != null);
            // Deducting 100 from 20 fails with 400 and leaves the balance as it was.
            Assert.Equal(400, error.code);
            Assert.Equal(20, user.coins);

            error = null;
            GiftIAPProductInfo product = new GiftIAPProductInfo
            {
                sku = "coins_pack_1", productId = "coins_pack_1", transactionId = "t1", price = 0.99, base64Receipt = "bm90IGEgcmVjZWlwdA=="
            };
            Client.CommitIAPPurchase(product, output => done = false, e => error = e);
            WaitFor(() => error != null);
            // The receipt is refused with 402 and no coins are credited.
            Assert.Equal(402, error.code);
            Assert.Equal(20, user.coins);
        });
    }

    [Fact]
    public void TheCardEventTimeAndUserCallsAnswerThroughTheServer()
    {
        TestWorld.Fresh();
        ServerSettings settings = new ServerSettings { starting_coins = 500 };
        // 500 starting coins less the card's 300 leaves 200.
        settings.card_offers.Add(new CardOffer { card_type = "amazon", worth = "5", currency = "USD", coins_cost = 300 });
        settings.events.Add(new GameEvent { event_id = "weekly", sub_event_ids = { "round1" } });
        WithServer(settings, () =>
        {
            int answers = 0;
            NetworkError error = null;
            RequestFail fail = e => error = e;
            // All callbacks share one counter: login brings it to 1, and the refresh and the
            // redemption bring it to 3.
            Client.Login(output => answers++, fail);
            WaitFor(() => answers == 1);

            Client.RefreshRedeemAndWalletCard(output => answers++, fail);
            GiftRedeemCardOutput redeemed = null;
            Client.RedeemCard("amazon", "5", "USD", output => { redeemed = output; answers++; }, fail);
            WaitFor(() => answers == 3);
            Assert.Equal(200, Singleton<GiftUserInfoCache>.Instance.CurrentUser.coins);
            GiftWalletCardItem card = Assert.Single(redeemed.wallet);
            Client.FetchWalletCardCode(card.card_timestamp, output => answers++, fail);
            Client.FetchGameEventInfo(output => answers++, fail);
            Client.UpdateUserScoreInGameEvent("weekly", "12", "s", output => answers++, fail);
            Client.FetchSpecificEventInfo("weekly", output => answers++, fail);
            Client.FetchLeaderBoardInfo("weekly", output => answers++, fail);
            Client.SyncTime(output => answers++, fail);
            Client.UpdateCurrentUserInfo("Ann", "ann@example.com", output => answers++, fail);
            Client.UpdateCurrentUserCustomGroup("group_b", output => answers++, fail);
            Client.UpdateCurrentUserVIPState(0, output => answers++, fail);
            Client.UploadUserData(new GiftIAPProductInfo { sku = "saved" }, output => answers++, fail);
            Client.GetUserData(output => answers++, fail);
            // The 11 calls above bring the counter from 3 to 14, and any error ends the wait at
            // once.
            WaitFor(() => answers == 14 || error != null);
            Assert.Null(error);

            // A second card costs 300 against 200 coins, so it fails and the balance stays at 200.
            Client.RedeemCard("amazon", "5", "USD", output => answers++, fail);
            WaitFor(() => error != null);
            Assert.Equal(200, Singleton<GiftUserInfoCache>.Instance.CurrentUser.coins);

            // A sub-event's info is asked of that sub-event: the server runs round1 but not round2.
            error = null;
            Client.FetchSpecificEventInfo("weekly", output => answers++, fail, "round1");
            WaitFor(() => answers == 15 || error != null);
            Assert.Null(error);
            Client.FetchSpecificEventInfo("weekly", output => answers++, fail, "round2");
            WaitFor(() => answers == 16 || error != null);
            Assert.Equal(404, error.code);
        });
    }

    [Fact]
    public void FromThePlumberStartThreeInterstitialsBringTheAdFreeVideosAfterWhichNoInterstitialFollows()
    {
        TestWorld.Fresh();
        WithServer(new ServerSettings(), () =>
        {
            GameObject view = Start<TestGameMain>("PlumberGamingView");
            // An interstitial may follow a passed level only 30 s after the last.
            for (int level = 1; level <= 3; level++)
            {
                // Each step moves 31 s, past the 30 s gap.
                Player.Frame(31f);
                // Each of the first three passes logs exactly one interstitial impression.
                Assert.Single(Regex.Matches(Logged(() => PassPlumberLevel(skipAds: false)), "XiEvent: interstitial_imp"));
            }

            // The video task has begun: the float button offers it and opens the alert.
            Transform floatButton = view.transform.Find("mVideoRemoveAdsButton");
            Assert.True(floatButton.gameObject.activeSelf);
            Click(floatButton);
            Player.Frames(1);
            WatchThreeVideos(View("LetMeOutAdsPrivilegeProgressAlert").transform);
            Assert.True(Player.RunUntil(() => LetMeOutInterstitialsPrivilegeManager.Instance.ShouldBeFreeOfAds(), 300));
            Text countdown = view.transform.Find("mCountDownText").GetComponent<Text>();
            // Waits until the countdown text starts with "29:".
            Assert.True(Player.RunUntil(() => countdown.text.StartsWith("29:"), 300));

            // Past the 30 s gap again, with ads now off, a pass logs no interstitial.
            Player.Frame(31f);
            Assert.DoesNotContain("XiEvent: interstitial_imp", Logged(() => PassPlumberLevel(skipAds: false)));
        });
    }
}
