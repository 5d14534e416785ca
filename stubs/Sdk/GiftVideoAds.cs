// Stand-in for the maker's rewarded-video SDK (GiftVideoAds): no ad is shown; a video is always ready,
// and one played reports, on the next frame, that it will play and then that it finished with its reward.
using UnityEngine.StandIn;

namespace GiftVideoAds
{
    public enum GiftVideoAdType
    {
        StandIn
    }

    public delegate void GiftVideoWillPlayHandler(GiftVideoAdType platform, string placementId, string errorMsg);

    public delegate void GiftVideoDidFinishHandler(GiftVideoAdType platform, string placementId, bool hasReward);

    public class GiftVideoAdsHelper
    {
        private static GiftVideoAdsHelper s_Instance;

        private GiftVideoWillPlayHandler m_WillPlay;
        private GiftVideoDidFinishHandler m_DidFinish;

        public static GiftVideoAdsHelper Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new GiftVideoAdsHelper();
                }
                return s_Instance;
            }
        }

        public bool IsVideoReady(string placement = "global", string placementId = null, bool log = false)
        {
            return true;
        }

        public void SetVideoWillPlayHandler(GiftVideoWillPlayHandler handler)
        {
            m_WillPlay = handler;
        }

        public void SetVideoDidFinishHandler(GiftVideoDidFinishHandler handler)
        {
            m_DidFinish = handler;
        }

        /// <summary>The handlers set now are the ones told, on the next frame.</summary>
        public void PlayVideo(string where, string placement = "global")
        {
            GiftVideoWillPlayHandler willPlay = m_WillPlay;
            GiftVideoDidFinishHandler didFinish = m_DidFinish;
            Player.Post(() =>
            {
                if (willPlay != null)
                {
                    willPlay(GiftVideoAdType.StandIn, placement, null);
                }
                if (didFinish != null)
                {
                    didFinish(GiftVideoAdType.StandIn, placement, true);
                }
            });
        }
    }
}
