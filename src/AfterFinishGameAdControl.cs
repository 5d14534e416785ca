using UnityEngine;

/// <summary>
/// When an interstitial may follow a passed level (not within kMinSecondsBetweenAds of the start or
/// of the last one), and when the remove-ads offer follows a run of them.
/// </summary>
public static class AfterFinishGameAdControl
{
    private const float kMinSecondsBetweenAds = 30f;
    private const int kAdsBeforeRemoveAdAlert = 3;

    private static float s_LastAdTime;
    private static int s_ContinuousAdCount;

    public static bool CanShowAdAfterFinishGame()
    {
        return Time.realtimeSinceStartup - s_LastAdTime >= kMinSecondsBetweenAds;
    }

    public static void DidShowAdAfterFinishGameSuccessfully()
    {
        s_LastAdTime = Time.realtimeSinceStartup;
        s_ContinuousAdCount++;
    }

    public static bool CanShowRemoveAdAlert()
    {
        return s_ContinuousAdCount >= kAdsBeforeRemoveAdAlert;
    }

    public static void ResetContinuousAdShowAfterLevelPass()
    {
        s_ContinuousAdCount = 0;
    }
}
