// Stand-in for the Unity engine's static services: Time, Debug, Application, Screen, SystemInfo, WWW, RectTransformUtility.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>Follows the stand-in frame loop (Player.Frame), not the wall clock.</summary>
    public static class Time
    {
        internal static double s_Time, s_UnscaledTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static int s_FrameCount;

        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float timeScale { get; set; } = 1f;
    }

    /// <summary>Every log goes to standard output.</summary>
    public static class Debug
    {
        /// <summary>
        /// Always false here, where Unity gives true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string identifier { get { return "com.example.game"; } }
        /// <summary>
        /// Always reachable over the local network, where Unity reports the device's current
        /// connection.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    /// <summary>A fixed portrait phone screen.</summary>
    public static class Screen
    {
        public static int width { get { return 750; } }
        public static int height { get { return 1334; } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "StandIn Device"; } }
        public static string operatingSystem { get { return "StandIn OS 1.0"; } }
    }

    public class WWW
    {
        /// <summary>Form-encodes like Unity: spaces become '+'.</summary>
        public static string EscapeURL(string s) { return System.Web.HttpUtility.UrlEncode(s); }
    }

    public enum TextAnchor { UpperLeft, MiddleCenter }

    /// <summary>No camera projection: screen points are world x/y.</summary>
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return new Vector2(worldPoint.x, worldPoint.y); }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
    }
}
