using System;
using GameServerStandIn;
using GiftClient;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Finger;

/// <summary>
/// The settings view (switches, feedback, restore, hidden debug entry), attribution, network state
/// and the alerts' fall-in and fall-out.
/// </summary>
public class SettingsTests
{
    /// <summary>
    /// The part before the first '/' must be an active root object; the rest is looked up under it.
    /// A path needs at least one '/', since without one the whole path is looked up again as a
    /// child of itself.
    /// </summary>
    private static void Click(string path)
    {
        GameObject button = GameObject.Find(path.Split('/')[0]).transform.Find(path.Substring(path.IndexOf('/') + 1)).gameObject;
        Finger.Click(button);
    }

    private static bool TopIs(string name)
    {
        // The top view can be null, for example before any view opens, so it is checked before its
        // name is read.
        return WindowManagerV2.GetTopView() != null && WindowManagerV2.GetTopView().Name == name;
    }

    /// <summary>Starts the game as the host does and opens the settings from the home screen.</summary>
    private static void StartAndOpenSettings()
    {
        // Subscribed before GameSetup exists, so a sign-in answer in its first frames is not
        // missed.
        bool signInAnswered = false;
        GameSetup.WillIntoMainScene += (scene, success) => signInAnswered = true;
        new GameObject("GameSetup").AddComponent<GameSetup>();
        // Home may open before a slow sign-in answers; the settings read what the sign-in brings.
        WaitFor(() => TopIs("SliderCarHomeView") && signInAnswered);
        Player.Frames(2);
        Click("SliderCarHomeView/SettingButton");
        Player.Frames(2);
        Assert.True(TopIs("SliderCarSettingView"));
    }

    /// <summary>What the game logged while act ran, which held no exception.</summary>
    private static string Logged(Action act)
    {
        // The game may log an exception without throwing into the test, so any logged exception
        // fails the test here.
        string log = Finger.Logged(act);
        Assert.DoesNotContain("Exception:", log);
        return log;
    }

    [Fact]
    public void MusicAndSoundSwitchedOffStayOffAfterARestart()
    {
        // The save directory is kept so the restart below reads the same saved data.
        string dir = TestWorld.Fresh();
        SysaVo.SysaVoSoundPlayer sound = Singleton<SysaVo.SysaVoSoundPlayer>.Instance;
        Assert.True(sound.CanPlayBGM && sound.CanPlaySound);
        Logged(() =>
        {
            StartAndOpenSettings();
            Click("SliderCarSettingView/BGMItem");
            Click("SliderCarSettingView/SoundItem");
            Click("SliderCarSettingView/BackButton");
            Player.Frames(2);
        });
        Assert.False(sound.CanPlayBGM || sound.CanPlaySound);
        Assert.True(TopIs("SliderCarHomeView"));

        TestWorld.Fresh(dir);
        Logged(StartAndOpenSettings);
        // Read again after the restart, because the old reference belongs to the world before it.
        sound = Singleton<SysaVo.SysaVoSoundPlayer>.Instance;
        Assert.False(sound.CanPlayBGM);
        Assert.False(sound.CanPlaySound);

        // The switch shows the kept state: one tap turns music back on.
        Click("SliderCarSettingView/BGMItem");
        Assert.True(sound.CanPlayBGM);
        Assert.False(sound.CanPlaySound);
    }

    [Fact]
    public void FeedbackMailCarriesTheUserAndDeviceAndRestoreShowsTheSpinner()
    {
        TestWorld.Fresh();
        // The sign-in reaches the local test server through this variable; with it unset, the game
        // starts offline.
        Environment.SetEnvironmentVariable("GIFT_SERVER_URL", Server.Start(0, new ServerSettings()));
        try
        {
            Logged(StartAndOpenSettings);
            string userId = Singleton<GiftUserInfoCache>.Instance.CurrentUser.user_id;
            Assert.False(string.IsNullOrEmpty(userId));

            string log = Logged(() => Click("SliderCarSettingView/FeedbackItem"));
            // 9 is the length of "OpenURL: ".
            string url = log.Substring(log.IndexOf("OpenURL: ") + 9).Trim();
            Assert.StartsWith("mailto:feedback@support.example?subject=Feedback&body=", url);
            // Uri.UnescapeDataString leaves a '+' as it is, so spaces must arrive as %20 for the
            // body to decode correctly.
            Assert.DoesNotContain("+", url);
            // 6 is the length of "&body=".
            string body = Uri.UnescapeDataString(url.Substring(url.IndexOf("&body=") + 6));
            // The newlines on both sides make the user ID a line of its own.
            Assert.Contains("\nUser ID: " + userId + "\n", body);
            Assert.Contains("Device Model: " + SystemInfo.deviceModel, body);

            GameObject restore = GameObject.Find("SliderCarSettingView").transform.Find("RestoreButton").gameObject;
            Assert.True(restore.activeSelf);
            Click("SliderCarSettingView/RestoreButton");
            Player.Frames(1);
            Assert.NotNull(GameObject.Find("LetMeOutLoadingAlert"));
            // The spinner is up after one frame and gone within 150 frames, leaving the settings
            // on top.
            Player.Frames(150);
            Assert.Null(GameObject.Find("LetMeOutLoadingAlert"));
            Assert.True(TopIs("SliderCarSettingView"));
        }
        finally
        {
            Server.Stop();
        }
    }

    [Fact]
    public void OfflineTheRestoreButtonIsHiddenAndTheMailSaysAnonymous()
    {
        TestWorld.Fresh();
        Logged(StartAndOpenSettings);
        Assert.False(GameObject.Find("SliderCarSettingView").transform.Find("RestoreButton").gameObject.activeSelf);
        string log = Logged(() => Click("SliderCarSettingView/FeedbackItem"));
        // This is "User ID: Anonymous" with the colon encoded as lowercase %3a; the match is
        // case-sensitive.
        Assert.Contains("User%20ID%3a%20Anonymous", log);
    }

    [Fact]
    public void TenQuickTapsTurnOnTheDebugLogViewAndVipStaysOff()
    {
        TestWorld.Fresh();
        Logged(StartAndOpenSettings);
        Action tap = () =>
        {
            Click("SliderCarSettingView/DebugButton");
            Player.Frames(5);
        };

        // A pause of more than 0.5 s starts the count again.
        for (int i = 0; i < 9; i++) tap();
        // 40 frames stand for the pause that resets the count, so the nine taps before it and the
        // nine after it never reach ten.
        Player.Frames(40);
        for (int i = 0; i < 9; i++) tap();
        Assert.False(DebugEventLogManager.isDebugLogEnabled());
        tap();
        Assert.True(DebugEventLogManager.isDebugLogEnabled());

        // An eleventh tap, with the log on, writes the event log.
        string log = Logged(tap);
        Assert.Contains("Debug event log: ", log);
        Assert.False(MonoSingleton<PurchaseManager>.Instance.Is_Vip);
        // Seventeen taps in all since the reset still leave VIP off.
        for (int i = 0; i < 6; i++) tap();
        Assert.False(MonoSingleton<PurchaseManager>.Instance.Is_Vip);
    }

    [Fact]
    public void TheStartLogsTheNetworkState()
    {
        TestWorld.Fresh();
        string log = Logged(() =>
        {
            new GameObject("GameSetup").AddComponent<GameSetup>();
            Player.Frames(2);
        });
        Assert.Contains("Event: network_state network_info=success", log);
    }

    [Fact]
    public void AnAlertFallsInAndOutAndCloses()
    {
        TestWorld.Fresh();
        new GameObject("GameSetup").AddComponent<GameSetup>();
        WaitFor(() => TopIs("SliderCarHomeView"));
        Transform alert = WindowManagerV2.ShowView("SysaVoLikeUsAlert", 10).transform;
        Transform container = alert.Find("Container");
        Image bg = alert.Find("Background").GetComponent<Image>();
        float screen = WindowManagerV2.GetDesignResolution().y;
        float height = container.GetComponent<RectTransform>().sizeDelta.y;

        Player.Frames(1);
        // One frame in, the container's centre is at (screen + height) / 2, so its bottom edge is
        // at the top of the screen. For screen 1920 and height 600, that is 1260.
        Assert.Equal((screen + height) / 2, container.localPosition.y, 1);
        Assert.True(bg.color.a < 0.1f);
        Player.Frames(30);
        // At rest, the container's top edge is 0.251 of the screen below the top. For 1920 and
        // 600, that is (1920 - 963.84 - 600) / 2 = 178.08.
        float rest = (screen - 2 * 0.251f * screen - height) / 2;
        Assert.Equal(rest, container.localPosition.y, 1);
        Assert.Equal(1f, bg.color.a, 2);

        // It hops up, falls past the bottom edge, and the alert closes when the fall ends.
        Click("SysaVoLikeUsAlert/Container/CloseButton");
        float highest = rest, lowest = rest;
        int frames = 0;
        // A destroyed container compares equal to null, which ends the loop. The && skips frames++
        // then, so frames counts only the frames that were run, and it caps at 60.
        while (container != null && frames++ < 60)
        {
            highest = Mathf.Max(highest, container.localPosition.y);
            lowest = Mathf.Min(lowest, container.localPosition.y);
            Player.Frame();
        }
        Assert.InRange(highest, rest + 100, rest + 160);
        // The fall ends with the container's top edge 50 below the bottom of the screen. For 1920
        // and 600, that is -1310.
        Assert.Equal(-(screen + height) / 2 - 50, lowest, 1);
        Assert.InRange(frames, 9, 12);
        Assert.Null(GameObject.Find("SysaVoLikeUsAlert"));
        Assert.True(TopIs("SliderCarHomeView"));
    }

    [Fact]
    public void ConversionDataIsKeptAndHandedToTheSignIn()
    {
        string dir = TestWorld.Fresh();
        AppsFlyerDataManager data = AppsFlyerDataManager.Instance;
        Assert.Equal("Organic", data.UserCategory);
        Assert.Equal("", data.AFChannel);
        int changed = 0, loaded = 0;
        data.CategoryChangedCallBack += () => changed++;
        data.CategoryLoadedCallBack += () => loaded++;

        // campaign_id is a JSON number here and is read back as the string "42".
        string conversion = "{\"af_status\":\"Non-organic\",\"af_channel\":\"ch1\",\"media_source\":\"ms\",\"campaign_id\":42,\"af_siteid\":\"s9\"}";
        data.onConversionDataReceived(conversion);
        // The same payload twice: the category changes once, but each payload counts as loaded.
        data.onConversionDataReceived(conversion);
        Assert.Equal(1, changed);
        Assert.Equal(2, loaded);
        Assert.Equal("Non-organic", data.UserCategory);
        Assert.Equal("42", data.CampaignID);
        Assert.Equal("s9", data.AFSiteId);
        // A null entry keeps that field's default; the rest is still taken, kept and announced.
        data.onConversionDataReceived(conversion.Replace("\"s9\"", "null"));
        Assert.Equal(3, loaded);
        Assert.Equal("", data.AFSiteId);

        // A restart reads the kept value, and the sign-in sends it.
        TestWorld.Fresh(dir);
        Assert.Equal("", AppsFlyerDataManager.Instance.AFSiteId);
        Environment.SetEnvironmentVariable("GIFT_SERVER_URL", Server.Start(0, new ServerSettings()));
        try
        {
            bool done = false;
            // Success and failure both end the wait; the asserts after it check what the sign-in
            // sent.
            Client.Login(output => done = true, e => done = true);
            WaitFor(() => done);
        }
        finally
        {
            Server.Stop();
        }
        GiftUserInfo user = Singleton<GiftUserInfoCache>.Instance.CurrentUser;
        Assert.Equal("Non-organic", user.category);
        Assert.Equal("ch1", user.af_channel);
        Assert.Equal("ms", user.media_source);
        Assert.Equal("42", user.campaign_id);
    }
}
