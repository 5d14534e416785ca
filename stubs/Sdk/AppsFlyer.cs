// Stand-in for the AppsFlyer attribution SDK (its global AppsFlyer class). No attribution service
// here: the settings calls do nothing, rich events are written to the log, and no conversion data
// ever arrives.

using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
    }

    public static void setIsDebug(bool isDebug)
    {
    }

    public static void setCustomerUserID(string customerUserId)
    {
    }

    public static void setAppID(string appId)
    {
    }

    public static void setAndroidIdData(string androidId)
    {
    }

    /// <summary>
    /// Starts tracking; conversion data would go to the object named callbackObjectName, but none
    /// comes here.
    /// </summary>
    public static void init(string key, string callbackObjectName)
    {
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Debug.Log("AppsFlyer event: " + eventName);
    }
}
