/*
 * Plain data fields for an enable flag and three integer limits for interstitial privileges.
 */
namespace GiftClient
{
    public class LetMeConfigInterstitialsPrivilegeConfig
    {
        public bool enable;
        public int interstitial_imp_limit;
        public int need_watch_video_times;
        public int get_no_ads_time_limited;
    }
}
