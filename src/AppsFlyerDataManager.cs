/*
 * Keeps AppsFlyer install-attribution fields for the app and serves them as read-only strings. On
 * construction it rebuilds them from the last payload saved in PlayerPrefs. Each new payload
 * passed to onConversionDataReceived replaces them and is written back to PlayerPrefs. The parse
 * path starts from defaults of "Organic" and empty strings, then overrides only the JSON keys that
 * are present and non-null. Subscribers learn about a new payload through two events: one only
 * when the category changes, and one for every payload.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;

public class AppsFlyerDataManager : Singleton<AppsFlyerDataManager> {
    /// <summary>
    /// Never null after construction, because buildConversionInfo always returns at least the
    /// defaults. The property getters read straight from it.
    /// </summary>
    private AppsFlyerConversionInfo conversionInfo;
    
    public string AppsFlyerKey;
    public string iOSAppId;

    /// <summary>
    /// Loading the saved payload here means the getters give last session's attribution, or the
    /// defaults, before any new data arrives.
    /// </summary>
    public AppsFlyerDataManager () {
        populateConversionInfo();
    }

    public string UserCategory {
        get {
            return conversionInfo.UserCategory;
        }
    }
    
    public string AFChannel {
        get {
            return conversionInfo.AFChannel;
        }
    }

    public string CampaignID {
        get {
            return conversionInfo.CampaignID;
        }
    }

    public string MediaSource {
        get {
            return conversionInfo.MediaSource;
        }
    }

    public string AFSiteId {
        get {
            return conversionInfo.AFSiteId;
        }   
    }

    /// <summary>
    /// Both events are raised from onConversionDataReceived. The changed event is raised first, and
    /// the loaded event follows for every non-null payload.
    /// </summary>
    public event UserChannelDidConfirmed CategoryChangedCallBack;
    public event UserChannelDidConfirmed CategoryLoadedCallBack;

    /// <summary>
    /// Only stores the values on this object. Nothing in this class reads them.
    /// </summary>
    public void ConfigureAppsFlyer(string key, string iOSAppId = "") {
        this.AppsFlyerKey = key;
        this.iOSAppId = iOSAppId;
    }

    public void onConversionDataReceived(string conversionData) {
        Debug.Log("Did Received Apps Flyer Data: " + conversionData);
        if (conversionData != null) {
            AppsFlyerConversionInfo newConversionInfo = buildConversionInfo(conversionData);
            // The comparison must run before conversionInfo is overwritten. For example, if the
            // stored category is Organic and the new af_status differs, this is true and both
            // events fire. If af_status matches, only the loaded event fires.
            bool didUserCategoryChanged = (newConversionInfo.UserCategory != this.conversionInfo.UserCategory);
            this.conversionInfo = newConversionInfo;
            // The raw JSON string is persisted, not the parsed fields, so the next launch parses
            // it again through populateConversionInfo.
            saveConversionData(conversionData);
            if (didUserCategoryChanged && CategoryChangedCallBack != null) {
                CategoryChangedCallBack();
            }

            if (CategoryLoadedCallBack != null) {
                CategoryLoadedCallBack();
            }
        }
    }

    private void populateConversionInfo() {
        // Uses the same PlayerPrefs key that saveConversionData writes.
        string conversionData = PlayerPrefs.GetString("unity_apps_flyer_conversion_data");
        Debug.Log("Populate Data: " + conversionData);
        this.conversionInfo = buildConversionInfo(conversionData);
    }

    private void saveConversionData(string conversionData) {
        if (conversionData != null) {
            Debug.Log("Did Save Conversion Data: " + conversionData);
            PlayerPrefs.SetString("unity_apps_flyer_conversion_data", conversionData);
            PlayerPrefs.Save();
        }
    }

    private AppsFlyerConversionInfo buildConversionInfo(string conversionData) {
        // Keys that are missing or null keep their default values, so a payload with only
        // af_status leaves the other four fields empty.
        AppsFlyerConversionInfo conversionInfo = defaultConversionInfo();
        if (conversionData != null) {
            IDictionary conversionDictionary = (IDictionary)JsonMapper.ToObject(conversionData);
            if (conversionDictionary != null) { 
                // Each value is taken with ToString, so non-string JSON values such as numbers are
                // stored in their string form.
                if (conversionDictionary.Contains("af_status") && conversionDictionary["af_status"] != null) {
                    conversionInfo.UserCategory = (conversionDictionary["af_status"]).ToString();
                }

                if (conversionDictionary.Contains("af_channel") && conversionDictionary["af_channel"] != null) {
                    conversionInfo.AFChannel = (conversionDictionary["af_channel"]).ToString();
                }

                if (conversionDictionary.Contains("media_source") && conversionDictionary["media_source"] != null) {
                    conversionInfo.MediaSource = (conversionDictionary["media_source"]).ToString();
                }

                if (conversionDictionary.Contains("campaign_id") && conversionDictionary["campaign_id"] != null) {
                    conversionInfo.CampaignID = (conversionDictionary["campaign_id"]).ToString();
                }

                if (conversionDictionary.Contains("af_siteid") && conversionDictionary["af_siteid"] != null) {
                    conversionInfo.AFSiteId = (conversionDictionary["af_siteid"]).ToString();
                }
            }
        }
        return conversionInfo;
    }

    private AppsFlyerConversionInfo defaultConversionInfo() {
        AppsFlyerConversionInfo defaultConversionInfo = new AppsFlyerConversionInfo();
        defaultConversionInfo.UserCategory = "Organic";
        defaultConversionInfo.AFChannel = string.Empty;
        defaultConversionInfo.MediaSource = string.Empty;
        defaultConversionInfo.CampaignID = string.Empty;
        defaultConversionInfo.AFSiteId = string.Empty;
        return defaultConversionInfo;
    }
}
