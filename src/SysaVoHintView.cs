/*
 * Hint offer window with buttons to unlock VIP, watch a video, decline or close. Awake starts the
 * appear animation, and Start wires the buttons and logs whether a video ad is ready. Decline and
 * close log their choice and close with a disappear animation that, once finished, reports false
 * to HintAlertResult. The VIP button first swaps that callback for one that opens the membership
 * view. Watching a video hands the closing routine to the video control, and each rewarded view is
 * counted in PlayerPrefs. While an ad is running, every button except watch video ignores taps.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using SysaVo;

public class SysaVoHintView : WindowViewController
{
    [SerializeField]
    private Image m_BackgroundImage;
    [SerializeField]
    private GameObject m_Container;

    [SerializeField]
    private Button unlockVipBtn;
    [SerializeField]
    private Button watchVideoBtn;
    [SerializeField]
    private Button noThanksBtn;
    [SerializeField]
    private Button closeBtn;

    [SerializeField]
    private LetMeOutWatchVideoProcessControl m_WatchVideoControl;

    /// <summary>
    /// Set by the caller and invoked once, after the disappear animation, with whether a hint was
    /// granted. The VIP path replaces it, so the caller's callback is not run there.
    /// </summary>
    public Action<bool> HintAlertResult = null;
    public string WatchvideoLogGameinfo;
    public string Info;
    public string game;

    public string scenario = "game_hint";

    public override bool IsOpaque()
    {
        return false;
    }

    void Awake()
    {
        AlertEffectPlayer.PlayAppearAnimation(m_BackgroundImage, m_Container);
    }

    // Use this for initialization
    void Start()
    {
        unlockVipBtn.onClick.AddListener(onUnlockVipBtnClicked);
        watchVideoBtn.onClick.AddListener(onWatchVideoBtnClicked);
        noThanksBtn.onClick.AddListener(onNoThanksBtnClicked);
        closeBtn.onClick.AddListener(onClickCloseBtn);

        var isAdsReady = GiftVideoAds.GiftVideoAdsHelper.Instance.IsVideoReady();
        var adsState = isAdsReady ? "fill" : "notfill";
        // For example, with no ad ready this logs "game_hint_notfill"; the format string has no
        // placeholders, so the result is just the joined text.
        string logString = string.Format(scenario + "_" + adsState);
        Singleton<EventLogger>.Instance.LogEvent("hint_video_states", "videoinfo", logString);
        // Derived in Start, so WatchvideoLogGameinfo must be set before Start runs, that is, right
        // after the window is created.
        Info = WatchvideoLogGameinfo + "_hint";
    }

    IEnumerator PlayAppearAnimation()
    {
        yield return SysaVoAlertEffect.PlayMoveAppearAnimation(m_BackgroundImage, m_Container);
    }

    void onUnlockVipBtnClicked()
    {
        if (m_WatchVideoControl.DuringVideoAds())
        {
            return;
        }
        Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
        m_WatchVideoControl.ClearToast();
        CarPuzzlesBehaviorEventsHelper.LogClickUseHintAlert(game, "unlock_vip");
        // Replaced before closing, so the disappear animation ends by opening the membership view
        // instead of reporting to the caller.
        HintAlertResult = mShowMemberShipView;
        AnimateHintViewDisappearwWithResult(false);
    }

    /// <summary>
    /// hint alert callback
    /// </summary>
    /// <param name="didGetHint"></param> 
    void mShowMemberShipView(bool didGetHint)
    {
        // Closes this window's layer first, so the membership view opens on the same layer in its
        // place.
        WindowManagerV2.CloseView((int)WindowLayerV2.Window);
        MemberShipView.ShowMemberShipView(MemberShipView.MembershipShowPosition.in_game, "click_hint_unlock_vip", "buy_subscription_from_unlimited_hint", null, true, "UNLIMITED FREE HINT", (int)WindowLayerV2.Window);
        Singleton<EventLogger>.Instance.LogEvent("click_hint_window", "action", "vip");

    }

    void onWatchVideoBtnClicked()
    {
        // This button does not return during an ad: only the sound and logs are skipped, while the
        // callbacks are still set and WatchVideo is still called.
        if (!m_WatchVideoControl.DuringVideoAds())
        {
            Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
            CarPuzzlesBehaviorEventsHelper.LogClickUseHintAlert(game, "free");
            Singleton<EventLogger>.Instance.LogEvent("click_hint_window", "action", "video");
        }
        m_WatchVideoControl.where = "free_hint";
        // The video control calls this with its result, so the window closes with whatever bool it
        // passes; on true, a video task event is also sent.
        m_WatchVideoControl.WatchVideoCallback = AnimateHintViewDisappearwWithResult;
        m_WatchVideoControl.VideoDidFinishCallback = LogVideoDidFinished;
        m_WatchVideoControl.WatchVideo();
    }

    void onNoThanksBtnClicked()
    {
        if (m_WatchVideoControl.DuringVideoAds())
        {
            return;
        }
        m_WatchVideoControl.ClearToast();
        Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
        CarPuzzlesBehaviorEventsHelper.LogClickUseHintAlert(game, "no_thanks");
        AnimateHintViewDisappearwWithResult(false);
        Singleton<EventLogger>.Instance.LogEvent("click_hint_window", "action", "no_thanks");
    }

    void onClickCloseBtn()
    {
        if (m_WatchVideoControl.DuringVideoAds())
        {
            return;
        }
        m_WatchVideoControl.ClearToast();
        Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
        CarPuzzlesBehaviorEventsHelper.LogClickUseHintAlert(game, "close");
        AnimateHintViewDisappearwWithResult(false);
        Singleton<EventLogger>.Instance.LogEvent("click_hint_window", "action", "close");
    }

    /**
     * GiftVideoAds
     */
    void LogVideoDidFinished(GiftVideoAds.GiftVideoAdType platform, string placementId, bool hasReward)
    {
        // Only views that earned a reward are counted.
        if (hasReward)
        {
            LogWatchVideo();
        }
    }

    private void LogWatchVideo()
    {
        string logEventKey = "letmeout_hint_watch_video_count_key";
        int currentCount = PlayerPrefs.GetInt(logEventKey, 0);
        currentCount += 1;
        PlayerPrefs.SetInt(logEventKey, currentCount);
        PlayerPrefs.Save();

        // This uses equality, not >=, so the achievement events fire once, on exactly the fifth
        // rewarded view across all sessions.
        if (currentCount == 5)
        {
            Facebook.Unity.FB.LogAppEvent(Facebook.Unity.AppEventName.UnlockedAchievement);
            AppsFlyer.trackRichEvent("unlocked_achievement", new System.Collections.Generic.Dictionary<string, string>());
        }
    }

    void AnimateHintViewDisappearwWithResult(bool didGetHint)
    {
        if (didGetHint)
        {
            TaskEvent.TaskEventDispatcher.DidPlayVideo();
        }
        PlayDisappearAnimation(didGetHint);

    }

    void PlayDisappearAnimation(bool didGetHint)
    {
        // The result is delivered only after the animation ends; with no HintAlertResult set,
        // nothing is reported.
        AlertEffectPlayer.PlayDisappearAnimation(m_BackgroundImage, m_Container, () =>
        {
            if (HintAlertResult != null)
            {
                HintAlertResult(didGetHint);
            }
        });
    }
}
