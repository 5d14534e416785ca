/*
 * Sets up the AppsFlyer SDK with the key, the debug flag and an optional customer ID, then starts
 * it with init after every setter has run.
 */
using UnityEngine;

public class AppsFlyerTracker : GiftUnityLaunch.IAppTracker
{
    public void StartTrack(string key, string iOSAppid, string custom_user_id)
    {
        Debug.Log(string.Format("AppsFlyerTracker will start track {0}", iOSAppid));
        AppsFlyer.setAppsFlyerKey(key);
        AppsFlyer.setIsDebug(GameSetup.InDebugMode);
        if (!string.IsNullOrEmpty(custom_user_id))
        {
            AppsFlyer.setCustomerUserID(custom_user_id);
        }

        Debug.Log("AppsFlyerTracker Will init apps flyer");
        // iOSAppid is only logged; the app ID given to the SDK is the Unity bundle identifier.
        AppsFlyer.setAppID(Application.identifier);

        AppsFlyer.setAndroidIdData(GiftDeviceInfo.GiftDeviceCommonInfoFetcher.DeviceId());

        AppsFlyer.init(key, "AppsFlyerTrackerCallbacks");
    }
}
