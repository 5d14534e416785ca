/*
 * Decides when to offer, and then grant, a timed period free of interstitials in exchange for
 * rewarded videos, keeping its state in PlayerPrefs. Remote configuration, when enabled, switches
 * the module on and overrides the default thresholds and interval. Interstitial impressions are
 * stored as timestamps, and when the interstitial count equals its threshold,
 * ShouldPopPrivilegeAlert starts a 24-hour video task and zeroes the video count.
 * MarkImpressionOfVideoAd then counts videos. Once that count equals its threshold,
 * MarkAdPrivilegeQualified stamps the privilege start and clears the counters and task keys.
 * ShouldBeFreeOfAds holds while the time since that stamp stays within the interval.
 */
using System.Collections.Generic;
using GiftClient;
using UnityEngine;

public class LetMeOutInterstitialsPrivilegeManager : Singleton<LetMeOutInterstitialsPrivilegeManager>
{
    // ---------------------------------------------------------------------------
    // Private.
    private static int DEFAULT_INTERSTITIALS_THRESHOLD = 3;
    private static int DEFAULT_VIDEO_THRESHOLD = 3;
    /// <summary>
    /// Default privilege length in seconds: 1800 s is 30 minutes.
    /// </summary>
    private static long DEFAULT_PRIVILEGE_VALID_INTERVAL = 1800;

    private static string PRIVILEGE_START_TIME_KEY = "lmo_interstitials_privilege_start_time";
    /// <summary>
    /// Key of a comma-separated list of interstitial impression timestamps, not of a plain count.
    /// </summary>
    private static string PRIVILEGE_INS_IMPRESSION_TIMELIST_KEY = "lmo_interstitials_impression_time_list";

    private static string PRIVILEGE_VIDEO_TASK_BEGIN_KEY = "lmo_video_task_start";
    private static string PRIVILEGE_VIDEO_IMPRESSION_COUNT_KEY = "lmo_videos_impression_count";

    /// <summary>
    /// While false, ShouldPopPrivilegeAlert, ShouldShowFloatPrivilegeWindow and ShouldBeFreeOfAds
    /// all return false.
    /// </summary>
    private bool mIsThisModuleEnabled;
    private int mInterstitialsThreshold;
    private int mInterstitialsImpressionCount;
    private int mVideoThreshold;
    private int mVideoImpressionCount;
    private long mPrivilegeValidInterval;

    private long mPrivilegeStartTime;

    public LetMeOutInterstitialsPrivilegeManager() : base()
    {
        mIsThisModuleEnabled = false;
        mInterstitialsThreshold = DEFAULT_INTERSTITIALS_THRESHOLD;
        mVideoThreshold = DEFAULT_VIDEO_THRESHOLD;
        mPrivilegeValidInterval = DEFAULT_PRIVILEGE_VALID_INTERVAL;

        GiftRemoteConfig config = Singleton<GiftConfigCache>.Instance.RemoteConfig;
        if (config != null)
        {
            GiftMiscConfig miscConfig = config.misc_config;

            if (miscConfig != null
                && miscConfig.remove_ads_by_video != null
                && miscConfig.remove_ads_by_video.enable)
            {
                mIsThisModuleEnabled = true;
                mInterstitialsThreshold = miscConfig.remove_ads_by_video.interstitial_imp_limit;
                mVideoThreshold = miscConfig.remove_ads_by_video.need_watch_video_times;
                // The remote value is in minutes and is stored in seconds, so 30 becomes 1800.
                mPrivilegeValidInterval = miscConfig.remove_ads_by_video.get_no_ads_time_limited * 60;
            }
        }

        // Must run after the interval is set, since the start-time fallback is derived from it.
        mPrivilegeStartTime = RestorePrivilegeStartTimeFromLocal();
        mInterstitialsImpressionCount = RestoreInsImpressionCountFromLocal();
        mVideoImpressionCount = RestoreVideosImpressionCountFromLocal();
    }

    public int GetVideoThreshold()
    {
        return mVideoThreshold;
    }

    public int GetAdPrivilegeInterval()
    {
        // Converts seconds to whole minutes: 1800 gives 30 and 1799 gives 29.
        return (int)mPrivilegeValidInterval / 60;
    }

    public long GetAdPrivilegeLeftTimeSeconds()
    {
        long curTime = getCurrentTimeInSeconds();
        long privilegeElapsed = curTime - mPrivilegeStartTime;
        // Goes negative once the privilege has expired. With start 1000 and interval 1800, now
        // 2000 gives 800 and now 3000 gives -200.
        long privilegeLeft = mPrivilegeValidInterval - privilegeElapsed;
        return privilegeLeft;
    }

    public void MarkImpressionOfInterstitials()
    {
        // Interstitials shown during the privilege are not counted.
        if (ShouldBeFreeOfAds())
        {
            return;
        }

        mInterstitialsImpressionCount++;
        SaveInsImpressionCountToLocal();
    }

    public bool ShouldPopPrivilegeAlert()
    {
        if (!mIsThisModuleEnabled)
        {
            return false;
        }

        if (IsVideoTaskDuringValidTime())
        {
            // Already during video task.
            return false;
        }

        if (ShouldBeFreeOfAds())
        {
            // Already privileged.
            return false;
        }

        // Fires only when the count equals the threshold exactly, so a count above it never starts
        // a task.
        if (mInterstitialsThreshold == mInterstitialsImpressionCount)
        {
            // Have reached threshold, begin a video task.
            long curTime = getCurrentTimeInSeconds();
            // Storing the begin time makes IsVideoTaskDuringValidTime true for the next 24 hours,
            // which both suppresses new alerts and keeps the float window visible.
            PlayerPrefs.SetString(PRIVILEGE_VIDEO_TASK_BEGIN_KEY, curTime.ToString());
            PlayerPrefs.Save();

            // Resets the count, in memory and stored, so a new task starts from none.
            mVideoImpressionCount = 0;
            SaveVideosImpressionCountToLocal();

            return true;
        }

        return false;
    }

    public bool ShouldShowFloatPrivilegeWindow()
    {
        if (!mIsThisModuleEnabled)
        {
            return false;
        }

        if (IsVideoTaskDuringValidTime())
        {
            // Should show during task.
            return true;
        }

        if (ShouldBeFreeOfAds())
        {
            // Should show when privilege period.
            return true;
        }

        return false;
    }

    public void MarkImpressionOfVideoAd()
    {
        // No videos are counted while the privilege is active.
        if (ShouldBeFreeOfAds())
        {
            return;
        }
        mVideoImpressionCount++;
        SaveVideosImpressionCountToLocal();
    }

    public void MarkAdPrivilegeQualified(string game)
    {
        // This is also an exact match, so with fewer or more recorded videos nothing happens. The
        // in-memory video count is left as it is, and only its stored key is removed.
        if (mVideoThreshold == mVideoImpressionCount)
        {
            mPrivilegeStartTime = getCurrentTimeInSeconds();
            SavePrivilegeStartTimeToLocal();

            mInterstitialsImpressionCount = 0;
            // Clearing the stored timestamp list means a later restore starts from zero
            // interstitials.
            PlayerPrefs.DeleteKey(PRIVILEGE_INS_IMPRESSION_TIMELIST_KEY);

            PlayerPrefs.DeleteKey(PRIVILEGE_VIDEO_IMPRESSION_COUNT_KEY);
            // Removing the task key ends IsVideoTaskDuringValidTime at once.
            PlayerPrefs.DeleteKey(PRIVILEGE_VIDEO_TASK_BEGIN_KEY);

            PlayerPrefs.Save();

            // Log event.
            Singleton<EventLogger>.Instance.LogEvent("remove_ads_by_video",
               "result", game + "_remove_ads");
        }
    }

    public bool ShouldBeFreeOfAds()
    {
        if (!mIsThisModuleEnabled)
        {
            return false;
        }

        long curTime = getCurrentTimeInSeconds();
        long elapsed = curTime - mPrivilegeStartTime;
        // Inclusive bound: with an interval of 1800, an elapsed 1800 is still ad-free and 1801 is
        // not.
        if (elapsed <= mPrivilegeValidInterval)
        {
            return true;
        }
        return false;
    }

    public int GetCurrentVideoAdsImpressionCount()
    {
        return mVideoImpressionCount;
    }

    private long getCurrentTimeInSeconds()
    {
        return TimeUtils.GetCurrentUTSeconds();
    }

    private bool IsVideoTaskDuringValidTime()
    {
        bool isValid = false;
        string beginTime = PlayerPrefs.GetString(PRIVILEGE_VIDEO_TASK_BEGIN_KEY);
        if (!string.IsNullOrEmpty(beginTime))
        {
            long curTime = getCurrentTimeInSeconds();
            long lastTimeStamp = long.Parse(beginTime);
            long timeElapsed = curTime - lastTimeStamp;
            // A task stays valid for 86400 s, 24 hours, after it began, and the same window ages
            // out interstitial timestamps.
            if (timeElapsed <= 86400L)
            {
                isValid = true;
            }
        }
        return isValid;
    }

    // ---------------------------------------------------------------------------
    // Privilege start time.

    private void SavePrivilegeStartTimeToLocal()
    {
        PlayerPrefs.SetString(PRIVILEGE_START_TIME_KEY, mPrivilegeStartTime.ToString());
        PlayerPrefs.Save();
    }

    private long RestorePrivilegeStartTimeFromLocal()
    {
        // Without a stored start, the fallback -interval makes elapsed equal now + interval. That
        // exceeds the interval for any positive current time, so no privilege is granted.
        long privilegeTime = -mPrivilegeValidInterval;
        string beginTime = PlayerPrefs.GetString(PRIVILEGE_START_TIME_KEY);
        if (!string.IsNullOrEmpty(beginTime))
        {
            privilegeTime = long.Parse(beginTime);
        }
        return privilegeTime;
    }

    // ---------------------------------------------------------------------------
    // Impression of interstitials.

    private void SaveInsImpressionCountToLocal()
    {
        long time = getCurrentTimeInSeconds();

        List<string> timeList = new List<string>();

        string timeListStr = PlayerPrefs.GetString(PRIVILEGE_INS_IMPRESSION_TIMELIST_KEY);
        if (!string.IsNullOrEmpty(timeListStr))
        {
            timeList = new List<string>(timeListStr.Split(','));
        }

        // Appends the new timestamp to the stored list, and old entries are never removed here.
        timeList.Add(time.ToString());

        string result = string.Join(",", timeList.ToArray());

        PlayerPrefs.SetString(PRIVILEGE_INS_IMPRESSION_TIMELIST_KEY, result);
        PlayerPrefs.Save();
    }

    private int RestoreInsImpressionCountFromLocal()
    {
        int count = 0;

        string timeListStr = PlayerPrefs.GetString(PRIVILEGE_INS_IMPRESSION_TIMELIST_KEY);
        if (!string.IsNullOrEmpty(timeListStr))
        {
            List<string> timeList = new List<string>(timeListStr.Split(','));

            // Counts only entries from the last 24 hours, so three stored timestamps with one 25
            // hours old give 2. Stale entries stay in the stored string.
            count = timeList.Count;

            long currentTime = getCurrentTimeInSeconds();

            for (int i = 0; i < timeList.Count; ++i)
            {
                string timeStr = timeList[i];
                long time = long.Parse(timeStr);
                if (currentTime - time > 86400L)
                {
                    --count;
                }
            }
        }

        return count;
    }

    // ---------------------------------------------------------------------------
    // Impression of videos.

    private void SaveVideosImpressionCountToLocal()
    {
        PlayerPrefs.SetString(PRIVILEGE_VIDEO_IMPRESSION_COUNT_KEY, mVideoImpressionCount.ToString());
        PlayerPrefs.Save();
    }

    private int RestoreVideosImpressionCountFromLocal()
    {
        int curCount = 0;

        // The stored video count is used only while its task is still within 24 hours, and
        // otherwise the count restarts at 0.
        if (IsVideoTaskDuringValidTime())
        {
            string videosCount = PlayerPrefs.GetString(PRIVILEGE_VIDEO_IMPRESSION_COUNT_KEY);
            if (!string.IsNullOrEmpty(videosCount))
            {
                curCount = int.Parse(videosCount);
            }
        }

        return curCount;
    }

}
