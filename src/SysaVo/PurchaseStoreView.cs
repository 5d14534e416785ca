/*
 * Coin shop screen. ShowShopView opens it as a window or a popup and records where it came from.
 * Start builds the coin badge, wires the back button and fills two containers from the IAP config.
 * Every item click returns through OnPurchaseClick, which sends coin items to an in-app purchase
 * and the free entry to a rewarded video. Both paths grant coins and set m_DidPurchase. Closing
 * may then offer a watch-video-for-coins alert, and Update keeps the scroll content as tall as the
 * layout.
 */
using System.Collections.Generic;
using System.Linq;
using GiftClient;
using GiftVideoAds;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using PurchaseType = SlideCarGame.PurchaseType;

namespace SysaVo
{
    public class PurchaseStoreView : MonoBehaviour
    {
        [SerializeField]
        Transform m_TopContainerTransform;
        [SerializeField]
        Button m_BackButton;
        [SerializeField]
        ScrollRect m_ScrollRect;
        [SerializeField]
        PurchaseGiftBagContainerView m_GiftBagContainer;
        [SerializeField]
        PurchaseItemContainerView m_CoinPackItemContainer;
        [SerializeField]
        private VerticalLayoutGroup m_VerticalLayoutGroup;
        [SerializeField]
        private LetMeOutWatchVideoProcessControl m_WatchVideoControl;

        CoinIconView m_CoinIconView;
        float m_ScrollContentHeight;
        /// <summary>
        /// Set after a successful purchase or video reward; it suppresses the video-coins alert on
        /// close.
        /// </summary>
        bool m_DidPurchase;
        GiftIAPConfig m_IAPConfig;
        [HideInInspector]
        public string From;
        private bool isOnPopupWindow = false;
    
        /// <summary>
        /// Start reads From, so it is assigned here right after the view is created. The popup flag
        /// decides which layer the back button later closes.
        /// </summary>
        public static void ShowShopView(string from, bool isPopupWindow = false){
            PurchaseStoreView storeView = null;
            if(!isPopupWindow){
                storeView = WindowManagerV2.ShowView("PurchaseStoreView", (int)WindowLayerV2.Window).GetComponent<PurchaseStoreView>();
            }else{
                storeView = WindowManagerV2.ShowPopUpView("PurchaseStoreView").GetComponent<PurchaseStoreView>();
            }
            storeView.From = from;
            storeView.isOnPopupWindow = isPopupWindow;

        }
        void Start()
        {
            m_DidPurchase = false;
            // The badge neither updates itself nor responds to taps; the purchase and video paths
            // push each new total with an animation.
            m_CoinIconView = CoinIconView.PlaceCoinIconInView(m_TopContainerTransform);
            m_CoinIconView.CoinIconClickable = false;
            m_CoinIconView.ShouldUpdateCoinValueAuto = false;
            m_BackButton.onClick.AddListener(OnBackButtonClick);
            ConfigStoreData();
            Singleton<EventLogger>.Instance.LogEvent("show_coins_shop", "from", From);
            CarPuzzlesBehaviorEventsHelper.LogShowCoinShopPage(From);

        }

        void ConfigStoreData()
        {
            m_IAPConfig = Singleton<GiftConfigCache>.Instance.RemoteConfig.iap_config;
            // If the remote config lacks either list, the whole config is replaced by the bundled
            // JSON, so both lists come from one source.
            if (m_IAPConfig.gift_bag_iap_list == null || m_IAPConfig.coins_iap_list == null)
            {
                TextAsset textAsset = Resources.Load<TextAsset>("PurchasData/PurchaseLocalData");
                m_IAPConfig = LitJson.JsonMapper.ToObject<GiftIAPConfig>(textAsset.text);
            }

            // Only the first gift bag entry is shown, so that list must hold at least one item. It
            // is tagged as a coin purchase, so OnPurchaseClick sends it through PurchaseCoins,
            // which also grants its hints.
            PurchaseStoreItemModel giftBagModel = new PurchaseStoreItemModel() {
                RevenueType = PurchaseType.Coin,
                SKU = m_IAPConfig.gift_bag_iap_list[0].sku,
                CoinCount = m_IAPConfig.gift_bag_iap_list[0].coins_count,
                HintCount = m_IAPConfig.gift_bag_iap_list[0].hint_count,
                Price = m_IAPConfig.gift_bag_iap_list[0].price
            };
            m_GiftBagContainer.UpdateContainerInfo(giftBagModel, OnPurchaseClick);
            m_CoinPackItemContainer.UpdateItemContainerInfo(ConfigCoinPackItemList(m_IAPConfig.coins_iap_list), OnPurchaseClick);
        }

        List<PurchaseStoreItemModel> ConfigCoinPackItemList(List<GiftIAPInfo> coinsConfig)
        {
            List<PurchaseStoreItemModel> list = new List<PurchaseStoreItemModel>();
            // The video entry is offered only when another reward is allowed and an ad is loaded.
            // It is always first and has no SKU or price.
            bool canWatch = InstanceHolder.CoinManager.CanWatchRewardVideo() && GiftVideoAdsHelper.Instance.IsVideoReady("global", null, false);
            if (canWatch)
            {
                PurchaseStoreItemModel item = new PurchaseStoreItemModel()
                {
                    RevenueType = PurchaseType.Video,
                    SKU = string.Empty,
                    CoinCount = InstanceHolder.CoinManager.GetReward(),
                    HintCount = 0,
                    Price = 0
                };
                list.Add(item);
            }
            if (coinsConfig != null)
            {
                // Coin packs follow their position field: positions 3, 1, 2 become 1, 2, 3, after
                // any video entry.
                GiftIAPInfo[] sortedCoinConfig = coinsConfig.OrderBy(iapInfo => iapInfo.position).ToArray();
                foreach (GiftIAPInfo iapInfo in sortedCoinConfig)
                {
                    PurchaseStoreItemModel item = new PurchaseStoreItemModel()
                    {
                        RevenueType = PurchaseType.Coin,
                        SKU = iapInfo.sku,
                        CoinCount = iapInfo.coins_count,
                        HintCount = 0,
                        Price = iapInfo.price
                    };
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Resizes the scroll content only when the layout's preferred height changes, for example
        /// from 0 to 1800 once the containers fill.
        /// </summary>
        void Update()
        {
            if (m_ScrollContentHeight != m_VerticalLayoutGroup.preferredHeight)
            {
                m_ScrollContentHeight = m_VerticalLayoutGroup.preferredHeight;
                m_ScrollRect.content.sizeDelta = new Vector2(m_ScrollRect.content.sizeDelta.x, m_ScrollContentHeight);
            }
        }

        void OnBackButtonClick()
        {
            if(!isOnPopupWindow){
                WindowManagerV2.CloseView();
            }else{
                WindowManagerV2.CloseView((int)WindowLayerV2.Popup);
            }
            Singleton<EventLogger>.Instance.LogEvent("click_coins_shop", "action", "close");
            CarPuzzlesBehaviorEventsHelper.LogClickCoinShop("close");
            // The alert needs all four: the source asks for it, nothing was bought or earned here,
            // another reward is allowed, and a video is ready.
            bool showVideoCoinInAlert = PurchaseStoreEventHelper.ForceShowVideoCoinView(From) && !m_DidPurchase && InstanceHolder.CoinManager.CanWatchRewardVideo() && GiftVideoAdsHelper.Instance.IsVideoReady("global", null, false);
            if (showVideoCoinInAlert)
            {
                SysaVoWatchVideoForCoinAlert.ShowVideoAddCoinsView(InstanceHolder.CoinManager.GetReward());
            }
        }
        void OnPurchaseClick(PurchaseStoreItemModel purchaseItemModel)
        {
            // Anything not marked Coin, which here is the video entry, goes to PlayVideo.
            if (purchaseItemModel.RevenueType == PurchaseType.Coin)
            {
                PurchaseCoins(purchaseItemModel);
                Singleton<EventLogger>.Instance.LogEvent("click_coins_shop", "action", "click_" + purchaseItemModel.Price);
                CarPuzzlesBehaviorEventsHelper.LogClickCoinShop("click_" + purchaseItemModel.Price);
            }
            else
            {
                PlayVideo();
                Singleton<EventLogger>.Instance.LogEvent("click_coins_shop", "action", "click_watch_video");
                CarPuzzlesBehaviorEventsHelper.LogClickCoinShop("click_watch_video");
            }
        }

        void PurchaseCoins(PurchaseStoreItemModel purchaseItemModel)
        {
            LetMeOutLoadingAlert.ShowLoading();
            // The loading overlay stays up until this callback runs, whatever the result.
            MonoSingleton<PurchaseManager>.Instance.OnCoinPurchase(purchaseItemModel.SKU, (result, product) => {
                LetMeOutLoadingAlert.DismissLoading();
                if (result.Result)
                {
                    // Coins, then hints, are granted from the clicked model; HintCount is zero for
                    // plain coin packs.
                    InstanceHolder.CoinManager.IncreaseCoins(purchaseItemModel.CoinCount, "buy_coins");
                    m_CoinIconView.IncreaseCoinValueWithAnimation(InstanceHolder.CoinManager.Coins);
                    Singleton<HintDataManager>.Instance.AddFreeHints(purchaseItemModel.HintCount);
                    m_DidPurchase = true;
                    Singleton<EventLogger>.Instance.LogEvent("buy_coins", "resultinfo", purchaseItemModel.Price.ToString() + "_ok");
                    CarPuzzlesBehaviorEventsHelper.LogBuyCoins("succeed", purchaseItemModel.CoinCount, purchaseItemModel.HintCount, decimal.ToDouble(product.metadata.localizedPrice), product.metadata.isoCurrencyCode);
                }
                else
                {
                    Singleton<EventLogger>.Instance.LogEvent("buy_coins", "resultinfo", purchaseItemModel.Price.ToString() + "_" + result.ErrorCode.ToString());
                    // On failure the configured price with a dollar sign is logged, not the
                    // store's localized price.
                    CarPuzzlesBehaviorEventsHelper.LogBuyCoins(result.ErrorCode.ToString(), purchaseItemModel.CoinCount, purchaseItemModel.HintCount, purchaseItemModel.Price, "$");
                }
            });
        }
        void PlayVideo()
        {
            // No click sound while a video is already running.
            if (!m_WatchVideoControl.DuringVideoAds())
            {
                Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
            }
            // The callbacks are set before WatchVideo, so the result comes back to this view.
            m_WatchVideoControl.where = "shop_free_coins";
            m_WatchVideoControl.WatchVideoCallback = watchVideoResult;
            m_WatchVideoControl.VideoDidFinishCallback = LogVideoDidFinish;
            m_WatchVideoControl.WatchVideo();
        }

        void watchVideoResult(bool success)
        {
            if (success)
            {
                // The reward is read before DidGotReward, and that same value is both granted and
                // logged.
                int rewardCoins = InstanceHolder.CoinManager.GetReward();
                InstanceHolder.CoinManager.DidGotReward();
                InstanceHolder.CoinManager.IncreaseCoins(rewardCoins, "get_free_coins_by_video");
                m_CoinIconView.IncreaseCoinValueWithAnimation(InstanceHolder.CoinManager.Coins);
                // The pack list is rebuilt, so the video entry drops out when no further reward is
                // allowed or no ad is ready.
                m_CoinPackItemContainer.UpdateItemContainerInfo(ConfigCoinPackItemList(m_IAPConfig.coins_iap_list), OnPurchaseClick);
                m_DidPurchase = true;
                TaskEvent.TaskEventDispatcher.DidPlayVideo();
                Singleton<EventLogger>.Instance.LogEvent("get_coins_by_video", "coinsinfo", "shop_page_" + rewardCoins);
                CarPuzzlesBehaviorEventsHelper.LogGetCoinsByVideo("shop_page", rewardCoins);
            }
        }

        void LogVideoDidFinish(GiftVideoAdType platform, string placementId, bool hasReward)
        {
            // Only videos that granted a reward are logged.
            if (hasReward)
            {
                Singleton<EventLogger>.Instance.LogWatchVideo(platform.ToString(), placementId, "shop_free_coins");
            }
        }
    }
}
