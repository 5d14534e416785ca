using UnityEngine;

/// <summary>
/// The rate prompt: shown once, after kNewLevelsBeforeLikeAlert levels passed for the first time;
/// the thumb the player gives is kept. All state is in PlayerPrefs, so a new instance sees it too.
/// </summary>
public class LetMeOutRateManager : Singleton<LetMeOutRateManager>
{
    private const int kNewLevelsBeforeLikeAlert = 5;
    private const string kNewLevelsPassedKey = "lmo_rate_new_levels_passed";
    private const string kLikeAlertShownKey = "lmo_rate_like_alert_shown";
    private const string kThumbKey = "lmo_rate_thumb";

    public bool CanShowLikeAlert()
    {
        return PlayerPrefs.GetInt(kLikeAlertShownKey, 0) == 0 && PlayerPrefs.GetInt(kNewLevelsPassedKey, 0) >= kNewLevelsBeforeLikeAlert;
    }

    public void DidShowLikeAlert()
    {
        PlayerPrefs.SetInt(kLikeAlertShownKey, 1);
        PlayerPrefs.Save();
    }

    public void DidPassANewLevel()
    {
        PlayerPrefs.SetInt(kNewLevelsPassedKey, PlayerPrefs.GetInt(kNewLevelsPassedKey, 0) + 1);
        PlayerPrefs.Save();
    }

    public void DidThumbUp()
    {
        SaveThumb(1, "thumb_up");
        Application.OpenURL("market://details?id=" + Application.identifier);
    }

    public void DidThumbDown()
    {
        SaveThumb(-1, "thumb_down");
    }

    private void SaveThumb(int thumb, string action)
    {
        PlayerPrefs.SetInt(kThumbKey, thumb);
        PlayerPrefs.Save();
        CarPuzzlesBehaviorEventsHelper.LogClickRatepage(action);
        Singleton<EventLogger>.Instance.LogEvent("click_rate_page", "action", action);
    }
}
