// Stand-in for the maker's interstitial SDK (GiftInterstitialAds): no ad is shown; one is always ready,
// and one shown reports its impression on the next frame and its dismissal on the frame after.
using System;
using UnityEngine.StandIn;

namespace GiftInterstitialAds
{
    public class GiftInterstitialHelper
    {
        private const string kPlatform = "stand_in";

        private static GiftInterstitialHelper s_Instance;

        private Action<string, string, string> m_DidImpression;
        private Action<string, string, string> m_DidDismiss;

        public static GiftInterstitialHelper Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new GiftInterstitialHelper();
                }
                return s_Instance;
            }
        }

        public bool IsInterstitialReady(string placement)
        {
            return true;
        }

        /// <summary>No ad is shown, so none is clicked: the handler is never called.</summary>
        public void SetInterstitialDidClickHandler(Action<string, string, string> handler)
        {
        }

        public void SetInterstitialDidImpressionHandler(Action<string, string, string> handler)
        {
            m_DidImpression = handler;
        }

        public void SetInterstitialDidDismissHandler(Action<string, string, string> handler)
        {
            m_DidDismiss = handler;
        }

        /// <summary>The handlers set now are the ones told: (platform, where, placement).</summary>
        public void ShowInterstitial(string where, string placement)
        {
            Action<string, string, string> impression = m_DidImpression;
            Action<string, string, string> dismiss = m_DidDismiss;
            Player.Post(() =>
            {
                if (impression != null)
                {
                    impression(kPlatform, where, placement);
                }
                Player.Post(() =>
                {
                    if (dismiss != null)
                    {
                        dismiss(kPlatform, where, placement);
                    }
                });
            });
        }
    }
}
