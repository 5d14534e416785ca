/*
 * Settings page that wires back, feedback, music, sound, restore and a hidden debug button. The
 * music and sound switches start from the sound player's current flags, write each change back to
 * it and log it. Feedback opens a mailto link whose subject and body are URL-escaped, with device
 * details in the body. The debug button needs ten quick clicks to turn on debug logging; after
 * that each click opens the debug view.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GiftClient;
using GiftUnityAdsHelper;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SlideCarSetting : MonoBehaviour
{
    [SerializeField] private Button               m_BackButton;
    [SerializeField] private Button               m_DebugButton;
    [SerializeField] private Button               m_FeedbackItem;
    [SerializeField] private SwitchButton         m_BGMItem;
    [SerializeField] private SwitchButton         m_SoundItem;
    [SerializeField] private Button               m_RestoreButton;
    
    /// <summary>
    /// Clicks counted by CheckDebugModeWhenClick; reset to 0 after a 0.5 s pause.
    /// </summary>
    private int m_DebugClickCount;
    /// <summary>
    /// Number of times the debug view was opened from this page.
    /// </summary>
    private int m_DebugViewDisplayCount;

    private Coroutine m_DebugClickCoroutine;

    void Start()
    {
        m_BackButton.onClick.AddListener(OnClickBackButton);
        m_DebugButton.onClick.AddListener(OnClickDebugButton);
        m_FeedbackItem.onClick.AddListener(OnClickFeedbackItem);
        
        m_BGMItem.ConfigSwitcher(Singleton<SysaVo.SysaVoSoundPlayer>.Instance.CanPlayBGM);
        m_BGMItem.StatusUpdateEvent += BGMStatusUpdate;

        m_SoundItem.ConfigSwitcher(Singleton<SysaVo.SysaVoSoundPlayer>.Instance.CanPlaySound);
        m_SoundItem.StatusUpdateEvent += SoundStatusUpdate;
        
        m_RestoreButton.gameObject.SetActive(ShouldShowRestore());
        
        // This second assignment decides visibility: a debug build that is not in the game's debug
        // mode hides restore, and any other build follows the remote switch.
        var shouldShowRestore = Debug.isDebugBuild && !GameSetup.InDebugMode ? false : ShouldShowRestore();
        m_RestoreButton.gameObject.SetActive(shouldShowRestore);
        m_RestoreButton.onClick.AddListener(OnClickRestoreButton);
        
        CoinIconView.PlaceCoinIconInView(transform, string.Empty);
    }

    bool ShouldShowRestore()
    {
        // Both switchers_config and show_restore must be present; if either is missing, the
        // restore button is hidden.
        var hasShowRestore = Singleton<GiftClient.GiftConfigCache>.Instance.RemoteConfig.switchers_config != null && Singleton<GiftClient.GiftConfigCache>.Instance.RemoteConfig.switchers_config.show_restore != null;
        if (hasShowRestore)
        {
            return Singleton<GiftClient.GiftConfigCache>.Instance.RemoteConfig.switchers_config.show_restore.enable;
        }
        else
        {
            return false;
        }
    }

    private void OnDestroy()
    {
        m_BGMItem.StatusUpdateEvent -= BGMStatusUpdate;
    }

    private void OnClickBackButton()
    {
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
        WindowManagerV2.CloseView();
        CarPuzzlesBehaviorEventsHelper.LogBackToHome("click_setting_page_return", "unknown", "unknown");
    }

    private void BGMStatusUpdate(bool isOn)
    {
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.CanPlayBGM = isOn;
        if (isOn)
        {
            Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PlayBGM();
        }
        else
        {
            Singleton<SysaVo.SysaVoSoundPlayer>.Instance.StopBGM(true);
        }
        CarPuzzlesBehaviorEventsHelper.LogClickSettingPage(isOn ? "background_music_on" : "background_music_off");
    }
    
    private void SoundStatusUpdate(bool isOn)
    {
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.CanPlaySound = isOn;
        CarPuzzlesBehaviorEventsHelper.LogClickSettingPage(isOn ? "sound_on" : "sound_off");
    }
    
    private void OnClickDebugButton()
    {
        if (DebugEventLogManager.isDebugLogEnabled())
        {
            OpenDebugView();
            // From the sixth opening on, a debug build also calls JieSuo here.
            m_DebugViewDisplayCount++;
            if (Debug.isDebugBuild && m_DebugViewDisplayCount >= 6)
            {
                MonoSingleton<PurchaseManager>.Instance.JieSuo();
            }
        }
        else
        {
            // Restarting the coroutine cancels the pending reset, so clicks under 0.5 s apart keep
            // adding up.
            if (m_DebugClickCoroutine != null)
            {
                StopCoroutine(m_DebugClickCoroutine);
            }

            m_DebugClickCoroutine = StartCoroutine(CheckDebugModeWhenClick());   
        }
    }

    void OnClickFeedbackItem()
    {
        Singleton<SysaVo.SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
        EmailFeedback();
        CarPuzzlesBehaviorEventsHelper.LogClickSettingPage("feedback");
    }

    void OnClickRestoreButton()
    {
        // The restore button only shows the loading alert here.
        LetMeOutLoadingAlert.ShowLoading(2);
    }
    
    public static void EmailFeedback()
    {
	    var toEmail = "feedback@support.example" ;
	    var subject = MyEscapeURL("Feedback");
	    var body = EmailBody();
	    // Address, subject and body join into one mailto link handed to the system.
	    Application.OpenURL("mailto:" + toEmail + "?subject=" + subject + "&body=" + body);

    }

    static string EmailBody()
	{
		// An empty user id is reported as Anonymous.
		string userID = Singleton<GiftClient.GiftUserInfoCache>.Instance.CurrentUser.user_id.Length > 0
			? Singleton<GiftClient.GiftUserInfoCache>.Instance.CurrentUser.user_id
			: "Anonymous"; 

		string Model = SystemInfo.deviceModel;
        string OsVersion = SystemInfo.operatingSystem;

        double width = Screen.currentResolution.width;
        double heght = Screen.currentResolution.height;

        // Five newlines come before the details, so they sit below the user's own text.
        var platformString = "\n\n\n\n\nUser ID: " + userID + "\nOs version: " +
		        OsVersion + "\nDevice Model: "+ Model + 
		        "\nDevice Resolution: " + width + "*" + heght;

        return MyEscapeURL(platformString);
    }


    static string MyEscapeURL (string url) 
    { 
        return WWW.EscapeURL(url).Replace ("+","%20"); 
    }
    
    IEnumerator CheckDebugModeWhenClick()
    {
        m_DebugClickCount++;
        // On the tenth click debug logging is enabled and the count is not reset; later clicks
        // take the debug view path instead.
        if (m_DebugClickCount >= 10)
        {
            DebugEventLogManager.EnableDebugLog();
            yield break;
        }

        yield return new WaitForSeconds(0.5f);
        m_DebugClickCount = 0;
    }

    private void OpenDebugView()
    {
        if (Debug.isDebugBuild)
        {
            MonoSingleton<PurchaseManager>.Instance.JieSuo();
        }
        // In a debug build, JieSuo runs before the debug view is shown.
        DebugEventLogController.ShowDebugView();
    }
}
