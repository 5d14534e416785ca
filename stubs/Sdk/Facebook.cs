// Stand-in for the Facebook SDK's app events (Facebook.Unity). No Facebook service here: each
// event is written to the log.

using UnityEngine;

namespace Facebook.Unity
{
    public static class AppEventName
    {
        public const string AddedToCart = "AddedToCart";
        public const string UnlockedAchievement = "UnlockedAchievement";
    }

    public static class FB
    {
        public static void LogAppEvent(string logEvent)
        {
            Debug.Log("FB app event: " + logEvent);
        }
    }
}
