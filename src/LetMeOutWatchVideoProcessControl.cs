using System;
using UnityEngine;
using GiftVideoAds;
using GiftUnityToast;

/// <summary>
/// Plays one rewarded video for the view it sits on: WatchVideoCallback gets whether the video paid
/// its reward, after VideoDidFinishCallback. A tap while a video runs, or with none ready, starts
/// nothing.
/// </summary>
public class LetMeOutWatchVideoProcessControl : MonoBehaviour
{
    [HideInInspector]
    public string where;
    public Action<bool> WatchVideoCallback;
    public GiftVideoDidFinishHandler VideoDidFinishCallback;

    private bool m_DuringVideoAds;

    public bool DuringVideoAds()
    {
        return m_DuringVideoAds;
    }

    public void WatchVideo()
    {
        // A tap while a video runs is ignored.
        if (m_DuringVideoAds)
        {
            return;
        }
        if (!GiftVideoAdsHelper.Instance.IsVideoReady())
        {
            UnityToast.Instance.ShowToast("No video now, please try again later", 2);
            return;
        }
        // Set before PlayVideo, so a second tap before the video starts does nothing.
        m_DuringVideoAds = true;
        UnityToast.Instance.ShowToastActivity(UnityToastPosition.Center);
        // The handlers are set on the shared helper at each play, so the view that played last
        // gets the callbacks.
        GiftVideoAdsHelper.Instance.SetVideoWillPlayHandler(VideoWillPlay);
        GiftVideoAdsHelper.Instance.SetVideoDidFinishHandler(VideoDidFinish);
        GiftVideoAdsHelper.Instance.PlayVideo(where);
    }

    public void ClearToast()
    {
        UnityToast.Instance.HideToastActivity();
    }

    private void VideoWillPlay(GiftVideoAdType platform, string placementId, string errorMsg)
    {
        // The activity toast from WatchVideo is hidden whether the video starts or not.
        ClearToast();
        // A non-empty errorMsg means the video did not start: the flag is cleared and
        // WatchVideoCallback gets false.
        if (!string.IsNullOrEmpty(errorMsg))
        {
            m_DuringVideoAds = false;
            UnityToast.Instance.ShowToast(errorMsg, 2);
            if (WatchVideoCallback != null)
            {
                WatchVideoCallback(false);
            }
        }
    }

    private void VideoDidFinish(GiftVideoAdType platform, string placementId, bool hasReward)
    {
        // Cleared before the callbacks, so they may start another video.
        m_DuringVideoAds = false;
        if (VideoDidFinishCallback != null)
        {
            VideoDidFinishCallback(platform, placementId, hasReward);
        }
        if (WatchVideoCallback != null)
        {
            WatchVideoCallback(hasReward);
        }
    }
}
