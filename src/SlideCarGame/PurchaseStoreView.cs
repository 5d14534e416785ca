/*
 * Runs the coin shop screen: it loads the IAP offers, fills the gift bag and coin pack containers,
 * and handles what the player picks. Offers come from the remote config, or from a bundled JSON
 * file when either list is missing. Both containers call OnPurchaseClick, which either starts an
 * in-app purchase or plays a reward video. A successful purchase or a rewarded video credits
 * coins, animates the header counter and sets m_DidPurchase, which the back button checks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SlideCarGame
{
	public class PurchaseStoreView : MonoBehaviour
	{
        /// <summary>
        /// Opens the shop on the window layer and records where it was opened from; Unity runs
        /// Start only after this returns, so From is already set when Start logs it.
        /// </summary>
        public static void ShowShopView(string from)
        {
            GameObject shopView = WindowManagerV2.ShowView("PurchaseStoreView", (int)WindowLayerV2.Window, true, true, true, 0);
            PurchaseStoreView storeView = shopView.GetComponent<PurchaseStoreView>();
            storeView.From = from;
        }

        [SerializeField]
        Canvas m_HeaderCanvas;
        [SerializeField]
        Button m_BackButton;
        [SerializeField]
        ScrollRect m_ScrollRect;
        [SerializeField]
        PurchaseGiftBagContainerView m_GiftBagContainer;
        [SerializeField]
        PurchaseItemContainerView m_CoinPackItemContainer;
        [SerializeField]
        VerticalLayoutGroup m_VerticalLayoutGroup;

        CoinIconView m_CoinIconView;

		float m_ScrollContentHeight;

        /// <summary>
        /// Set by a successful purchase or a rewarded video during this visit; it stops the video
        /// offer when the shop closes.
        /// </summary>
        bool m_DidPurchase;

		GiftClient.GiftIAPConfig m_IAPConfig;

        [HideInInspector]
        public string From;

        void Start()
        {
	        m_DidPurchase = false;
            // The header counter is not clickable and does not refresh itself; the purchase and
            // video handlers push new totals to it.
            m_CoinIconView = CoinIconView.PlaceCoinIconInView(this.m_HeaderCanvas.transform, string.Empty);
            m_CoinIconView.CoinIconClickable = false;
            m_CoinIconView.ShouldUpdateCoinValueAuto = false;
            m_BackButton.onClick.AddListener(OnBackButtonClick);
            ConfigStoreData();

			Singleton<EventLogger>.Instance.LogEvent("show_coins_shop", "from", From);
			CarPuzzlesBehaviorEventsHelper.LogShowCoinShopPage(From);
        }

        void ConfigStoreData() {
            m_IAPConfig = Singleton<GiftClient.GiftConfigCache>.Instance.RemoteConfig.iap_config;
            // If either list is missing, the whole remote config is replaced by the bundled
            // "PurchasData/PurchaseLocalData" JSON, so both lists always come from the same
            // source.
            if (m_IAPConfig.gift_bag_iap_list == null || m_IAPConfig.coins_iap_list == null)
            {
                var textAsset = Resources.Load<TextAsset>("PurchasData/PurchaseLocalData");
                m_IAPConfig = LitJson.JsonMapper.ToObject<GiftClient.GiftIAPConfig>(textAsset.text);
            }

            PurchaseStoreItemModel giftBagItem = new PurchaseStoreItemModel()
            {
                RevenueType = PurchaseType.Coin,
                SKU = m_IAPConfig.gift_bag_iap_list[0].sku,
                CoinCount = m_IAPConfig.gift_bag_iap_list[0].coins_count, 
                HintCount = m_IAPConfig.gift_bag_iap_list[0].hint_count,
                Price = m_IAPConfig.gift_bag_iap_list[0].price
            };
            m_GiftBagContainer.UpdateContainerInfo(giftBagItem,OnPurchaseClick);
            m_CoinPackItemContainer.UpdateItemContainerInfo(ConfigCoinPackItemList(m_IAPConfig.coins_iap_list), OnPurchaseClick);
        }

        /// <summary>
        /// Builds the coin pack list: an optional free video entry first, then the configured
        /// packs.
        /// </summary>
        List<PurchaseStoreItemModel> ConfigCoinPackItemList(List<GiftClient.GiftIAPInfo> coinsConfig)
        {
            List<PurchaseStoreItemModel> itemList = new List<PurchaseStoreItemModel>();
            // The video entry is added only if the player may still watch a reward video and an ad
            // for the "global" placement is ready; its coin amount comes from
            // CoinManager.GetReward and its price is 0.
            bool shouldShowVideo = (InstanceHolder.CoinManager.CanWatchRewardVideo() && GiftVideoAds.GiftVideoAdsHelper.Instance.IsVideoReady("global", null, false));
            if (shouldShowVideo) {
                PurchaseStoreItemModel videoItem = new PurchaseStoreItemModel()
                {
                    RevenueType = PurchaseType.Video,
                    SKU = string.Empty,
                    CoinCount = InstanceHolder.CoinManager.GetReward(),
                    HintCount = 0,
                    Price = 0
                };
                itemList.Add(videoItem);
            }
            if (coinsConfig != null) {
                // Packs are shown by ascending position, not in config order; e.g. positions 3, 1,
                // 2 display as 1, 2, 3. Hints are always zero here, and a null list yields at most
                // the video entry.
                GiftClient.GiftIAPInfo[] iapInfoArray = coinsConfig.OrderBy(iapInfo => iapInfo.position).ToArray();
                foreach (GiftClient.GiftIAPInfo coinInfo in iapInfoArray) {
                    PurchaseStoreItemModel coinPackItem = new PurchaseStoreItemModel()
                    {
                        RevenueType = PurchaseType.Coin,
                        SKU = coinInfo.sku,
                        CoinCount = coinInfo.coins_count,
                        HintCount = 0,
                        Price = coinInfo.price
                    };
                    itemList.Add(coinPackItem);
                }
            }
            return itemList;
        }

        void Update()
        {
            // Keeps the scroll content exactly as tall as the vertical layout's preferred height,
            // so the scroll range follows the containers as they resize.
            if(m_ScrollContentHeight != m_VerticalLayoutGroup.preferredHeight) {
                m_ScrollContentHeight = m_VerticalLayoutGroup.preferredHeight;
                m_ScrollRect.content.sizeDelta = new Vector2(m_ScrollRect.content.sizeDelta.x, m_ScrollContentHeight);
            }
        }

        void OnBackButtonClick() {
            Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
            WindowManagerV2.CloseView((int)WindowLayerV2.Window);
			Singleton<EventLogger>.Instance.LogEvent("click_coins_shop", "action", "close");
			CarPuzzlesBehaviorEventsHelper.LogClickCoinShop("close");

			// After the shop closes, a free-coin video is offered only if the shop was opened from
			// an unlock source, nothing was bought or rewarded during this visit, and a reward
			// video is allowed and ready.
			bool shouldFoucePlayVideo = (PurchaseStoreEventHelper.ForceShowVideoCoinView(From) && !m_DidPurchase &&
                                         InstanceHolder.CoinManager.CanWatchRewardVideo() && GiftVideoAds.GiftVideoAdsHelper.Instance.IsVideoReady("global", null, false));
            if(shouldFoucePlayVideo) {
                int coinCount = InstanceHolder.CoinManager.GetReward();
                SlideCarGameWatchVideoView.ShowVideoAddCoinsView(coinCount);
            }
        }

		void OnPurchaseClick(PurchaseStoreItemModel purchaseItemModel) {
            // Coin offers go through the store, and every other revenue type is treated as a
            // video; the logged action embeds the configured price, e.g. "click_0.99".
            if(purchaseItemModel.RevenueType == PurchaseType.Coin) {
                PurchaseCoins(purchaseItemModel);
				Singleton<EventLogger>.Instance.LogEvent("click_coins_shop", "action", "click_" + purchaseItemModel.Price);
				CarPuzzlesBehaviorEventsHelper.LogClickCoinShop("click_" + purchaseItemModel.Price);
            } else {
                
                PlayVideo();
				Singleton<EventLogger>.Instance.LogEvent("click_coins_shop", "action", "click_watch_video");
				CarPuzzlesBehaviorEventsHelper.LogClickCoinShop("click_watch_video");
			}
		}

        void PurchaseCoins(PurchaseStoreItemModel purchaseItemModel) {
            // The loading overlay stays up until the store reports back, and it is dismissed on
            // both success and failure.
            LetMeOutLoadingAlert.ShowLoading(0f);
			MonoSingleton<PurchaseManager>.Instance.OnCoinPurchase(purchaseItemModel.SKU, (GiftUnityIAP.GiftIAPPurchaseResult result, UnityEngine.Purchasing.Product product) =>
            {
                LetMeOutLoadingAlert.DismissLoading();
                if (result.Result)
                {
                    // Coins are credited before the icon animates to CoinManager.Coins, so the
                    // animation ends on the new total.
                    InstanceHolder.CoinManager.IncreaseCoins(purchaseItemModel.CoinCount, "buy_coins");
                    m_CoinIconView.IncreaseCoinValueWithAnimation(InstanceHolder.CoinManager.Coins);
                    Singleton<HintDataManager>.Instance.AddFreeHints(purchaseItemModel.HintCount);
                    m_DidPurchase = true;
                    Singleton<EventLogger>.Instance.LogEvent("buy_coins", "resultinfo", purchaseItemModel.Price.ToString() + "_ok");
                    CarPuzzlesBehaviorEventsHelper.LogBuyCoins("succeed", purchaseItemModel.CoinCount, purchaseItemModel.HintCount, decimal.ToDouble(product.metadata.localizedPrice), product.metadata.isoCurrencyCode);
                }
                else
                {
                    // Failures log the configured price with a "$" currency tag, while successes
                    // log the store's localized price and ISO currency code.
                    Singleton<EventLogger>.Instance.LogEvent("buy_coins", "resultinfo", purchaseItemModel.Price.ToString() + "_" + result.ErrorCode.ToString());
                    CarPuzzlesBehaviorEventsHelper.LogBuyCoins(result.ErrorCode.ToString(),  purchaseItemModel.CoinCount, purchaseItemModel.HintCount, purchaseItemModel.Price, "$");
                }
            });
        }

        void PlayVideo() {
            LetMeOutLoadingAlert.ShowLoading(0);
			// The handlers are set before PlayVideo so that the will-play callback can dismiss the
			// loading overlay started above.
			GiftVideoAds.GiftVideoAdsHelper.Instance.SetVideoWillPlayHandler(VideoWillPlay);
			GiftVideoAds.GiftVideoAdsHelper.Instance.SetVideoDidFinishHandler(VideoDidPlay);
            GiftVideoAds.GiftVideoAdsHelper.Instance.PlayVideo("purchase_store", "global");
		}

        void VideoWillPlay(GiftVideoAds.GiftVideoAdType platform, string placementId, string errorMsg)
        {
            LetMeOutLoadingAlert.DismissLoading();
        }

        void VideoDidPlay(GiftVideoAds.GiftVideoAdType platform, string placementId, bool hasReward)
        {
            if (hasReward)
            {
                // The reward amount is read before DidGotReward is called, and that same amount is
                // credited and logged.
                int extraCoins = InstanceHolder.CoinManager.GetReward();
                InstanceHolder.CoinManager.DidGotReward();
                InstanceHolder.CoinManager.IncreaseCoins(extraCoins, "get_free_coins_by_video");
                m_CoinIconView.IncreaseCoinValueWithAnimation(InstanceHolder.CoinManager.Coins);
                // The coin pack list is rebuilt so that the video entry is added or dropped
                // according to whether another video can be watched and is ready.
                m_CoinPackItemContainer.UpdateItemContainerInfo(ConfigCoinPackItemList(m_IAPConfig.coins_iap_list), OnPurchaseClick);
                m_DidPurchase = true;
                Singleton<EventLogger>.Instance.LogWatchVideo(platform.ToString(), placementId, "shop_free_coins");
				Singleton<EventLogger>.Instance.LogEvent("get_coins_by_video", "coinsinfo", "shop_page_" + extraCoins);
				CarPuzzlesBehaviorEventsHelper.LogGetCoinsByVideo("shop_page", extraCoins);
            }
        }
    }
}
