/*
 * Offers the player a set number of free coins for watching a rewarded video.
 * ShowVideoAddCoinsView opens the window by name and sets AddCoins; Start then logs the forced
 * show, shows the amount and wires the buttons. The play button hands placement and callbacks to
 * the video control. On success the alert closes, and the coins are credited and animated on the
 * coin icon of whatever window is then on top.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GiftVideoAds;

namespace SysaVo {
    public class SysaVoWatchVideoForCoinAlert : MonoBehaviour {
        [HideInInspector]
        public int AddCoins;
        [SerializeField]
        private Image m_Bg;
        [SerializeField]
        private GameObject m_Container;
        [SerializeField]
        private Text m_CoinCountText;
        [SerializeField]
        private Button m_PlayButton;
        [SerializeField]
        private Button m_CloseButton;
        [SerializeField]
        private LetMeOutWatchVideoProcessControl m_WatchVideoControl;

        public static void ShowVideoAddCoinsView(int addCoins) {
            var instance = WindowManagerV2.ShowView("SysaVoWatchVideoForCoinAlert");
            var alert = instance.GetComponent<SysaVoWatchVideoForCoinAlert>();
            // AddCoins is set right after ShowView returns; Unity runs Start later than
            // instantiation, so the label built in Start shows this amount.
            alert.AddCoins = addCoins;
        }

        void Start() {
            Singleton<EventLogger>.Instance.LogEvent("force_show_get_free_coins", string.Empty, string.Empty);
            CarPuzzlesBehaviorEventsHelper.LogForceShowGetFreeCoins();

            m_CoinCountText.text = "+" + AddCoins;
            m_PlayButton.onClick.AddListener(OnClickPlayButton);
            m_CloseButton.onClick.AddListener(OnClickCloseButton);
            AlertEffectPlayer.PlayAppearAnimation(m_Bg, m_Container);
        }

        void OnClickPlayButton() {
            // The click sound is skipped while an ad is already playing.
            if (!m_WatchVideoControl.DuringVideoAds()) {
                SysaVoSoundPlayer.Instance.PlayButtonClickSound();
            }
            // Placement and both callbacks are set again on each click before WatchVideo, so the
            // control calls this alert's handlers.
            m_WatchVideoControl.where = "force_show_free_coins";
            m_WatchVideoControl.WatchVideoCallback = watchVideoResult;
            m_WatchVideoControl.VideoDidFinishCallback = LogVideoDidFinish;
            m_WatchVideoControl.WatchVideo();
        }

        void OnClickCloseButton() {
            AlertEffectPlayer.PlayDisappearAnimation(m_Bg, m_Container, ()=>{
                WindowManagerV2.CloseView((int)WindowLayerV2.Window);
            });
            Singleton<EventLogger>.Instance.LogEvent("click_get_free_coins_page", "action", "close");
            CarPuzzlesBehaviorEventsHelper.LogClickGetFreeCoinsAction("close");
        }

        void watchVideoResult(bool success) {
            // A failed result does nothing and leaves the alert open for another try.
            if(success){
                AlertEffectPlayer.PlayDisappearAnimation(m_Bg, m_Container, ()=>{
                    WindowManagerV2.CloseView((int)WindowLayerV2.Window);
                    var topView = WindowManagerV2.GetTopView((int)WindowLayerV2.Window);
                    var coinIconView = topView.View.GetComponentInChildren<CoinIconView>();
                    if(coinIconView != null){
                        // Auto update is turned off so the icon keeps the old value until the
                        // animation counts up to the new total. The credit, the reward mark and
                        // the animation all happen only when that top view has a CoinIconView.
                        coinIconView.ShouldUpdateCoinValueAuto = false;
                        InstanceHolder.CoinManager.IncreaseCoins(AddCoins,"get_free_coins_by_video");
                        InstanceHolder.CoinManager.DidGotReward();
                        coinIconView.IncreaseCoinValueWithAnimation(InstanceHolder.CoinManager.Coins);
                        coinIconView.ShouldUpdateCoinValueAuto = true;
                    }
                });
                // Dispatched at once on success, before the disappear animation ends.
                TaskEvent.TaskEventDispatcher.DidPlayVideo();
            }
        }

        void LogVideoDidFinish(GiftVideoAdType platform, string placementId, bool hasReward) {
            // Analytics are logged only for a rewarded finish; with AddCoins 50 the coins event
            // value is "force_show_page_50".
            if (hasReward) {
                Singleton<EventLogger>.Instance.LogWatchVideo(platform.ToString(), placementId, "force_show_free_coins");
                Singleton<EventLogger>.Instance.LogEvent("click_get_free_coins_page", "action", "watch_video");
                Singleton<EventLogger>.Instance.LogEvent("get_coins_by_video", "coinsinfo", "force_show_page_" + AddCoins);
                CarPuzzlesBehaviorEventsHelper.LogClickGetFreeCoinsAction("watch_video");
                CarPuzzlesBehaviorEventsHelper.LogGetCoinsByVideo("force_show_page", AddCoins);
            }
        }
    }
}
