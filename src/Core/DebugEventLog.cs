using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hidden debug log of analytics events: off until enabled (for the rest of the run), then it
/// keeps each event EventLogger writes.
/// </summary>
public static class DebugEventLogManager
{
    private static bool s_Enabled;
    private static List<string> s_Events = new List<string>();

    public static bool isDebugLogEnabled()
    {
        return s_Enabled;
    }

    public static void EnableDebugLog()
    {
        s_Enabled = true;
    }

    internal static void Record(string eventLine)
    {
        if (s_Enabled)
        {
            s_Events.Add(eventLine);
        }
    }

    internal static List<string> Events()
    {
        return s_Events;
    }
}

/// <summary>
/// Shows the events kept since debug logging was enabled, in the log.
/// </summary>
public static class DebugEventLogController
{
    public static void ShowDebugView()
    {
        List<string> events = DebugEventLogManager.Events();
        Debug.Log("Debug event log: " + events.Count + " events\n" + string.Join("\n", events.ToArray()));
    }
}
