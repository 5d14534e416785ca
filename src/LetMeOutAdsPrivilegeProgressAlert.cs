/*
 * Pop-up that shows how many rewarded videos the player has watched toward an ad-free period, as
 * three bar segments and an x/3 label. Start colours the segments from the privilege manager's
 * current count, writes the info text, wires the two buttons, plays the appear animation and logs
 * the impression. The unlock button hands callbacks to the LetMeOutWatchVideoProcessControl on the
 * same GameObject and starts a video. On success the manager records the view, the new segment
 * flashes, and the in-game view selected by game is told the new count. After the third view the
 * window closes itself and that in-game view plays its countdown animation.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LetMeOutAdsPrivilegeProgressAlert : WindowViewController
{
    [SerializeField] private Image m_Background;
    [SerializeField] private GameObject m_Container;
    [SerializeField] private Button m_UnlockButton;
    [SerializeField] private Button m_CloseButton;
    [SerializeField] private Text m_InfoText;

    [SerializeField]
    private Image mFirstProgressBar;

    [SerializeField]
    private Image mMiddleProgressBar;

    [SerializeField]
    private Image mEndProgressBar;

    [SerializeField]
    private Text mProgressText;

    /// <summary>
    /// Prefixes the logged event values and selects which gaming view
    /// LightUpProgressBarOfFloatWindow and PlayCountdownBeginningAnimationOfFloatWindow look up.
    /// </summary>
    public string game;

    /// <summary>
    /// Hex colours for an unfilled segment, a filled one, and the brief highlight used by
    /// LightUpProgressBar.
    /// </summary>
    private string ProgressBarEmptyColor = "#BACDDD";
    private string ProgressBarFillColor = "#36CC7C";
    private string ProgressBarLightUpColor = "#87EA5D";

    private LetMeOutWatchVideoProcessControl m_WatchVideoControl = null;
    public override bool IsOpaque()
    {
        return false;
    }

    void Start()
    {
        // All segments start filled, and those beyond the count are then reset to empty. Count 0
        // empties all three, count 1 keeps only the first, count 2 keeps the first two, and 3 or
        // more keeps all.
        mFirstProgressBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
        mMiddleProgressBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
        mEndProgressBar.color = ColorUtil.HexToColor(ProgressBarFillColor);
        int count = Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.GetCurrentVideoAdsImpressionCount();
        if (count < 1)
        {
            mFirstProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
            mMiddleProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
            mEndProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
        }
        else if (count < 2)
        {
            mMiddleProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
            mEndProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
        }
        else if (count < 3)
        {
            mEndProgressBar.color = ColorUtil.HexToColor(ProgressBarEmptyColor);
        }
        RefreshProgressText();
        // Taken from this same GameObject, and both button handlers use it.
        m_WatchVideoControl = transform.GetComponent<LetMeOutWatchVideoProcessControl>();
        // The video count and the minutes come from the manager, which converts its interval from
        // seconds, so 1800 becomes 30.
        m_InfoText.text = "Watch " + Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.GetVideoThreshold() + " videos to remove\nall ads for next "
            + Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.GetAdPrivilegeInterval() + " minutes.";

        m_UnlockButton.onClick.AddListener(OnClickVideoButton);
        m_CloseButton.onClick.AddListener(OnClickCloseButton);
        AlertEffectPlayer.PlayAppearAnimation(m_Background, m_Container);

        Singleton<EventLogger>.Instance.LogEvent("show_remove_ads_by_video", "from", game + "_remove_ads");
    }

    private void RefreshProgressText()
    {
        int count = Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.GetCurrentVideoAdsImpressionCount();
        if (count < 1)
        {
            mProgressText.text = "0/3";
        }
        else if (count < 2)
        {
            mProgressText.text = "1/3";
        }
        else if (count < 3)
        {
            mProgressText.text = "2/3";
        }
        else
        {
            // Three or more views clear the label instead of showing 3/3.
            mProgressText.text = string.Empty;
        }
    }

    private void OnClickVideoButton()
    {
        // The click sound plays only when no video is already running, but the request below is
        // sent either way.
        if (!m_WatchVideoControl.DuringVideoAds())
        {
            InstanceHolder.CommonSoundPlayer.PlayButtonClickSound();
        }
        m_WatchVideoControl.where = "remove_ads";
        // Callbacks are set before WatchVideo so the result and completion of this request come
        // back to this window.
        m_WatchVideoControl.WatchVideoCallback = VideoImpressionCallback;
        m_WatchVideoControl.VideoDidFinishCallback = LogVideoDidFinish;
        m_WatchVideoControl.WatchVideo();

        Singleton<EventLogger>.Instance.LogEvent("click_remove_ads_by_video",
            "action", game + "_remove_ads_watch_video");
    }

    private void VideoImpressionCallback(bool success)
    {
        if (success)
        {
            TaskEvent.TaskEventDispatcher.DidPlayVideo();
            // The view is recorded before the count is read. The manager ignores it while the
            // player is already ad-free, so newCount may then be unchanged.
            Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.MarkImpressionOfVideoAd();
            int newCount = Singleton<LetMeOutInterstitialsPrivilegeManager>.Instance.GetCurrentVideoAdsImpressionCount();
            StartCoroutine(LightUpProgressBar(newCount));
            RefreshProgressText();
            LightUpProgressBarOfFloatWindow(newCount);
            // At the third view the window closes 0.8 s later, after the segment flash has run
            // (0.2 s fade in, 0.4 s wait, 0.2 s fade back), and the countdown starts 0.2 s after
            // that.
            if (newCount == 3)
            {
                MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(delegate ()
                {
                    WindowManagerV2.CloseView((int)WindowLayerV2.Window);
                    MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(delegate ()
                    {
                        PlayCountdownBeginningAnimationOfFloatWindow();
                    }, 0.2f);
                }, 0.8f);
            }
            CarPuzzlesBehaviorEventsHelper.LogShouldShowAds(true, "video", true);
        }
        else
        {
            CarPuzzlesBehaviorEventsHelper.LogShouldShowAds(true, "video", false);
        }
    }

    private void LogVideoDidFinish(GiftVideoAds.GiftVideoAdType platform, string placementId, bool hasReward)
    {
        CarPuzzlesBehaviorEventsHelper.LogCompleteVideo(placementId, platform.ToString(), hasReward);
        string source = game + "_remove_ads_by_video";
        Singleton<EventLogger>.Instance.LogWatchVideo(platform.ToString(), placementId, source);
    }

    private void LightUpProgressBarOfFloatWindow(int videoImpressionCount)
    {
        // Matches game exactly for sysavo and line_link and by suffix for plumber_pipe, while
        // fill_one and any other value do nothing. The views are found by GameObject name.
        if ("sysavo" == game)
        {
            GameObject.Find("SlideCarGamingView").GetComponent<SlideCarGame.SCGamingView>().LightUpVideoTaskProgressBar(videoImpressionCount);
        }
        else if (game.EndsWith("plumber_pipe"))
        {
            GameObject.Find("PlumberGamingView").GetComponent<PlumberGame.PlumberGameView>().LightUpVideoTaskProgressBar(videoImpressionCount);
        }
        else if ("line_link" == game)
        {
            GameObject.Find("ConnectGamingView").GetComponent<ConnectGame.ConnectGamingView>().LightUpVideoTaskProgressBar(videoImpressionCount);
        }
        else if ("fill_one" == game)
        {
        }
    }

    private void PlayCountdownBeginningAnimationOfFloatWindow()
    {
        if ("sysavo" == game)
        {
            GameObject.Find("SlideCarGamingView").GetComponent<SlideCarGame.SCGamingView>().PlayCountdownBeginningAnimation();
        }
        else if (game.EndsWith("plumber_pipe"))
        {
            GameObject.Find("PlumberGamingView").GetComponent<PlumberGame.PlumberGameView>().PlayCountdownBeginningAnimation();
        }
        else if ("line_link" == game)
        {
            GameObject.Find("ConnectGamingView").GetComponent<ConnectGame.ConnectGamingView>().PlayCountdownBeginningAnimation();
        }
        else if ("fill_one" == game)
        {
        }
    }

    private IEnumerator LightUpProgressBar(int videoImpressionCount)
    {
        // Count 2 picks the middle segment, 3 the end one, and any other value, including 0 or 1,
        // the first.
        Image targetImage = mFirstProgressBar;
        if (videoImpressionCount == 2)
        {
            targetImage = mMiddleProgressBar;
        }
        else if (videoImpressionCount == 3)
        {
            targetImage = mEndProgressBar;
        }
        // The fade back starts 0.4 s after the first fade began, not after that fade completes.
        targetImage.DOColor(ColorUtil.HexToColor(ProgressBarLightUpColor), 0.2f);
        yield return new WaitForSeconds(0.4f);

        targetImage.DOColor(ColorUtil.HexToColor(ProgressBarFillColor), 0.2f);
    }

    private void OnClickCloseButton()
    {
        // The window closes only in the disappear animation's completion callback.
        m_WatchVideoControl.ClearToast();
        AlertEffectPlayer.PlayDisappearAnimation(m_Background, m_Container, delegate ()
        {
            WindowManagerV2.CloseView((int)WindowLayerV2.Window);
        });
        Singleton<EventLogger>.Instance.LogEvent("click_remove_ads_by_video",
            "action", game + "_remove_ads_close");
    }
}
