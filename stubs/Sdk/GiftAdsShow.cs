// Stand-in for the maker's ad-show SDK (GiftAdsShow): the ad after a passed level is the interstitial
// stand-in's (no ad is shown), reported once it is dismissed, or at once when none is ready.
using System;
using GiftInterstitialAds;

namespace GiftAdsShow
{
    /// <summary>
    /// How the ad after a passed level went.
    /// </summary>
    public class AdCompletionInfo
    {
        public const string AdTypeInterstitial = "interstitial";
        public const string AdTypeVideo = "video";

        public bool showSuccess;
        public bool hasReward;
        public string adType;
        public string adPlatform;
        public string placementId;
    }

    /// <summary>
    /// Shows the interstitial after a passed level and reports, once it is dismissed (or at once when
    /// none is ready), how it went.
    /// </summary>
    public class GiftAdsShowManager
    {
        public void ShowAdAfterFinishStage(string where, int levelIndex, Action<AdCompletionInfo> completion)
        {
            GiftInterstitialHelper helper = GiftInterstitialHelper.Instance;
            if (!helper.IsInterstitialReady("global"))
            {
                completion(new AdCompletionInfo() { showSuccess = false, adType = AdCompletionInfo.AdTypeInterstitial });
                return;
            }
            // A game view's handlers from its restart ad would count this impression a second time.
            helper.SetInterstitialDidClickHandler(null);
            helper.SetInterstitialDidImpressionHandler(null);
            helper.SetInterstitialDidDismissHandler((platform, placementKey, placementId) =>
            {
                completion(new AdCompletionInfo()
                {
                    showSuccess = true,
                    adType = AdCompletionInfo.AdTypeInterstitial,
                    adPlatform = platform,
                    placementId = placementId
                });
            });
            helper.ShowInterstitial(where, "global");
        }
    }
}
