/*
 * Plays an optional rewarded video to double a reward and reports the outcome through one callback
 * with success and reward flags. PlayVideo checks the remote switch and ad readiness. If either
 * check fails the callback gets (false, false) at once; otherwise it registers its handlers on the
 * video helper singleton and starts playback for RewardPlace. InPlayMode is true only from
 * PlayVideo until an outcome is reported.
 */
using UnityEngine;
using GiftClient;
using GiftVideoAds;

public class VideoDoubleRewardControl : MonoBehaviour {
    private System.Action m_StartPlayAction;
    private PlayVideoAction m_PlayAction;
    public delegate void PlayVideoAction(bool success, bool reward);
    [HideInInspector] public string RewardPlace;
    [HideInInspector] public bool InPlayMode;
    void Start() {
        InPlayMode = false;
    }
    void Update() {
    }
    public bool ShouldShowDoubleReward() {
        // Each level of the remote config is null-checked, and a missing level means no double
        // reward.
        if (GiftConfigCache.Instance.RemoteConfig != null
            && GiftConfigCache.Instance.RemoteConfig.switchers_config != null
            && GiftConfigCache.Instance.RemoteConfig.switchers_config.get_video_double_reward != null)
        {
            var enable = GiftConfigCache.Instance.RemoteConfig.switchers_config.get_video_double_reward.enable;
            var rewardVideoReady = GiftVideoAdsHelper.Instance.IsVideoReady();
            return enable && rewardVideoReady;
        }
        return false;
    }
    public float NextActionDelayTime() {
        var conf = GiftConfigCache.Instance.RemoteConfig.switchers_config.get_video_double_reward;
        // Falls back to one second when the double-reward config is absent.
        if (conf != null) return conf.next_action_delay_time;
        return 1.0f;
    }
    public void PlayVideo(System.Action startPlayAction, PlayVideoAction playAction) {
        InPlayMode = true;
        m_StartPlayAction = startPlayAction;
        m_PlayAction = playAction;
        if (!ShouldShowDoubleReward()) {
            InPlayMode = false;
            DoubleRewardAction(false, false);
            return;
        }
        GiftVideoAdsHelper.Instance.SetVideoWillPlayHandler(VideoWillPlay);
        GiftVideoAdsHelper.Instance.SetVideoDidFinishHandler(VideoDidPlay);
        GiftVideoAdsHelper.Instance.PlayVideo(RewardPlace);
    }
    void VideoWillPlay(GiftVideoAdType platform, string placementId, string errorMsg) {
        // The start action runs even when playback fails; a non-empty error message counts as
        // failure and is reported as (false, false).
        if (m_StartPlayAction != null) m_StartPlayAction();
        var isFail = !string.IsNullOrEmpty(errorMsg);
        if (isFail) {
            InPlayMode = false;
            DoubleRewardAction(false, false);
        }
        CarPuzzlesBehaviorEventsHelper.LogShowVideo("clearance_page", platform.ToString(), placementId, !string.IsNullOrEmpty(errorMsg));
    }
    void VideoDidPlay(GiftVideoAdType platform , string placementId, bool hasReward) {
        InPlayMode = false;
        // A finished video counts as success, and hasReward tells whether the reward was earned.
        DoubleRewardAction(true, hasReward);
        Singleton<EventLogger>.Instance.LogWatchVideo(platform.ToString(), placementId, RewardPlace + "_double_reward");
        CarPuzzlesBehaviorEventsHelper.LogCompleteVideo(placementId, platform.ToString(), hasReward);
    }
    void DoubleRewardAction(bool success, bool hasReward) {
        if (m_PlayAction != null) m_PlayAction(success, hasReward);
    }
}
