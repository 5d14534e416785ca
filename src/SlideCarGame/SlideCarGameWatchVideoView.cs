/*
 * Popup that offers coins for watching a rewarded video. Pressing play registers the ad helper's
 * will-play and did-finish callbacks, starts the video and locks both buttons until the will-play
 * callback unlocks them. A finished video with a reward is logged, the popup closes, and the coins
 * are credited and animated on the coin icon of the view then on top.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GiftVideoAds;

namespace SlideCarGame
{
public class SlideCarGameWatchVideoView : MonoBehaviour
{
    [HideInInspector]public int AddCoins;
    [SerializeField]private Image m_Bg;
    [SerializeField]private GameObject m_Container;
    [SerializeField]private Text m_CoinCountText;
    [SerializeField]private Button m_PlayButton;
    [SerializeField]private Button m_CloseButton;
    public static void ShowVideoAddCoinsView(int addCoins)
    {
        GameObject obj = WindowManagerV2.ShowView("SlideCarGameWatchVideoView", (int)WindowLayerV2.Window, false);
        SlideCarGameWatchVideoView v = obj.GetComponent<SlideCarGameWatchVideoView>();
        // Set right after ShowView returns, before this object's Start runs, so Start can show the
        // amount: AddCoins 50 displays as +50.
        v.AddCoins = addCoins;
    }
    
    // Use this for initialization
    void Start () 
    {
        Singleton<EventLogger>.Instance.LogEvent("force_show_get_free_coins", string.Empty, string.Empty);
        CarPuzzlesBehaviorEventsHelper.LogForceShowGetFreeCoins();

        m_CoinCountText.text = "+" + AddCoins;
        
        m_PlayButton.onClick.AddListener(OnClickPlayButton);
        m_CloseButton.onClick.AddListener(OnClickCloseButton);

        AlertEffectPlayer.PlayAppearAnimation(m_Bg, m_Container);
    }
    
    // Update is called once per frame
    void Update () 
    {
    }
    
    void OnClickPlayButton()
    {
        // The loading alert stays up until VideoWillPlay dismisses it.
        LetMeOutLoadingAlert.ShowLoading(-1);
        GiftVideoAdsHelper.Instance.SetVideoWillPlayHandler(VideoWillPlay);
        GiftVideoAdsHelper.Instance.SetVideoDidFinishHandler(VideoDidPlay);
        GiftVideoAdsHelper.Instance.PlayVideo("get_free_coins", "global");

        // Locking both buttons stops a second play or a close while the ad is loading.
        m_PlayButton.interactable = false;
        m_CloseButton.interactable = false;
    }
    
    void OnClickCloseButton()
    {
        AlertEffectPlayer.PlayDisappearAnimation(m_Bg, m_Container, () => 
        {
            WindowManagerV2.CloseView();    
        });
        Singleton<EventLogger>.Instance.LogEvent("click_get_free_coins_page", "action", "close");
        CarPuzzlesBehaviorEventsHelper.LogClickGetFreeCoinsAction("close");
    }
    
    /// <summary>
    /// Called by the ad helper when a video is about to play; the error message is not read here,
    /// and both buttons become usable again.
    /// </summary>
    void VideoWillPlay(GiftVideoAdType platform, string placementId, string errorMsg)
    {
        LetMeOutLoadingAlert.DismissLoading();
        m_PlayButton.interactable = true;
        m_CloseButton.interactable = true;
    }

    void VideoDidPlay(GiftVideoAdType platform, string placementId, bool hasReward)
    {
        // Without a reward nothing is logged or credited, and the popup stays open.
        if (hasReward)
        {
            Singleton<EventLogger>.Instance.LogWatchVideo(platform.ToString(), placementId, "force_show_free_coins");
            Singleton<EventLogger>.Instance.LogEvent("click_get_free_coins_page", "action", "watch_video");
            Singleton<EventLogger>.Instance.LogEvent("get_coins_by_video", "coinsinfo", "force_show_page_" + AddCoins);

            CarPuzzlesBehaviorEventsHelper.LogClickGetFreeCoinsAction("watch_video");
            CarPuzzlesBehaviorEventsHelper.LogGetCoinsByVideo("force_show_page", AddCoins);
            AlertEffectPlayer.PlayDisappearAnimation(m_Bg, m_Container, () =>
            {
                WindowManagerV2.CloseView();
                // Once this popup is closed, the view now on top is the one whose coin icon shows
                // the reward.
                WindowViewInfo topView = WindowManagerV2.GetTopView();
                var coinIconView = topView.View.GetComponentInChildren<CoinIconView>();
                if (coinIconView != null)
                {
                    // Automatic coin updates are paused so the icon animates from its old value up
                    // to the new total, then they resume. If the top view has no coin icon, no
                    // coins are credited.
                    coinIconView.ShouldUpdateCoinValueAuto = false;
                    InstanceHolder.CoinManager.IncreaseCoins(AddCoins, "get_free_coins_by_video");
                    InstanceHolder.CoinManager.DidGotReward();
                    coinIconView.IncreaseCoinValueWithAnimation(InstanceHolder.CoinManager.Coins);
                    coinIconView.ShouldUpdateCoinValueAuto = true;    
                }
            });
        }

    }
}
}
