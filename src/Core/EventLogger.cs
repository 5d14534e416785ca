using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Analytics events. With no analytics service here, each event is written to the log (and kept
/// for the debug view once debug logging is on).
/// </summary>
public class EventLogger : Singleton<EventLogger>, IEventLogger
{
    public void LogEvent(string eventName)
    {
        Write(eventName, null, 0);
    }

    public void LogEvent(string eventName, string key, string value)
    {
        LogEvent(eventName, key, value, null);
    }

    /// <summary>
    /// The key/value pair, plus the extra parameters when given.
    /// </summary>
    public void LogEvent(string eventName, string key, string value, Dictionary<string, string> extra)
    {
        // The extra parameters are copied, so adding the key never changes the caller's
        // dictionary.
        Dictionary<string, string> dict = extra != null ? new Dictionary<string, string>(extra) : new Dictionary<string, string>();
        // A null or empty key logs only the extra parameters; a key already in extra is
        // overwritten by value.
        if (!string.IsNullOrEmpty(key))
        {
            dict[key] = value;
        }
        Write(eventName, dict, 0);
    }

    public void LogEvent(string eventName, Dictionary<string, string> dict)
    {
        Write(eventName, dict, 0);
    }

    public void calEvent(string eventName, string key, string value, int number)
    {
        // A null key throws here, since a Dictionary rejects null keys.
        calEvent(eventName, new Dictionary<string, string>() { { key, value } }, number);
    }

    public void calEvent(string eventName, Dictionary<string, string> dict, int number)
    {
        Write(eventName, dict, number);
    }

    public void SetUserLevel(int level)
    {
        Write("user_level", new Dictionary<string, string>() { { "level", level.ToString() } }, 0);
    }

    public void OnStartGameLevel(string level)
    {
        LogEvent("start_level", "level", level);
    }

    public void OnFinishGameLevel(string level)
    {
        LogEvent("finish_level", "level", level);
    }

    public void OnFailGameLevel(string level)
    {
        LogEvent("fail_level", "level", level);
    }

    public void OnGameBuy(string item, int number, double price)
    {
        // ToString uses the current culture, so the price may be written with a comma as decimal
        // separator.
        LogEvent("game_buy", new Dictionary<string, string>() { { "item", item }, { "number", number.ToString() }, { "price", price.ToString() } });
    }

    public void OnGameUse(string item, int number, double price)
    {
        LogEvent("game_use", new Dictionary<string, string>() { { "item", item }, { "number", number.ToString() }, { "price", price.ToString() } });
    }

    public void OnGamePay(double money, double coin, int source)
    {
        LogEvent("game_pay", new Dictionary<string, string>() { { "money", money.ToString() }, { "coin", coin.ToString() }, { "source", source.ToString() } });
    }

    public void OnGameBonus(double price, int trigger, int num = 0, string item = null)
    {
        // A null item is logged as an empty string.
        LogEvent("game_bonus", new Dictionary<string, string>() { { "price", price.ToString() }, { "trigger", trigger.ToString() }, { "num", num.ToString() }, { "item", item ?? string.Empty } });
    }

    public void LogPlayGame(string game)
    {
        LogEvent("play_game", "game", game);
    }

    public void LogWatchVideo(string platform, string placementId, string where)
    {
        LogEvent("watch_video", new Dictionary<string, string>() { { "platform", platform }, { "placement_id", placementId }, { "where", where } });
    }

    public void LogDidClickInterstitial(string where, string placementKey, string placementId, string platform)
    {
        LogEvent("click_interstitial", InterstitialInfo(where, placementKey, placementId, platform));
    }

    public void LogInterstitialDidImpression(string where, string placementKey, string placementId, string platform)
    {
        LogEvent("interstitial_impression", InterstitialInfo(where, placementKey, placementId, platform));
    }

    /// <summary>
    /// Counts the event across runs and logs "&lt;event&gt;_&lt;count&gt;" when the count reaches
    /// one of the given thresholds.
    /// </summary>
    public void LogAdCampaignSupportEvent(string eventName, List<int> countThresholds)
    {
        // The count is kept per event name across runs; with no PlayerPrefs.Save here, it reaches
        // disk only at the next save.
        string countKey = "EventLogger_AdCampaign_" + eventName;
        int count = PlayerPrefs.GetInt(countKey, 0) + 1;
        PlayerPrefs.SetInt(countKey, count);
        // Example: thresholds {1, 5} log "ad_1" on the first call and "ad_5" on the fifth; later
        // counts log nothing.
        if (countThresholds.Contains(count))
        {
            LogEvent(eventName + "_" + count);
        }
    }

    /// <summary>
    /// The signed-in user's type (empty before a sign-in).
    /// </summary>
    public string UTString()
    {
        return Singleton<GiftClient.GiftUserInfoCache>.Instance.CurrentUser.ut;
    }

    private static Dictionary<string, string> InterstitialInfo(string where, string placementKey, string placementId, string platform)
    {
        return new Dictionary<string, string>() { { "where", where }, { "placement_key", placementKey }, { "placement_id", placementId }, { "platform", platform } };
    }

    private static void Write(string eventName, Dictionary<string, string> dict, int number)
    {
        StringBuilder line = new StringBuilder("Event: " + eventName);
        if (dict != null)
        {
            foreach (KeyValuePair<string, string> pair in dict)
            {
                line.Append(" " + pair.Key + "=" + pair.Value);
            }
        }
        // A number of 0 is not written, so calEvent with 0 gives the same line as LogEvent.
        if (number != 0)
        {
            line.Append(" number=" + number);
        }
        // The same line goes to the console and to the debug view's record.
        Debug.Log(line.ToString());
        DebugEventLogManager.Record(line.ToString());
    }
}
