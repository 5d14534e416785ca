/*
 * Shows the membership subscription window and runs its purchase flow. ShowMemberShipView opens a
 * success view for users who are already VIP. Otherwise it opens the subscription window and
 * copies its arguments into the new instance, where Start and the click handlers read them for
 * animation, title and analytics. Awake fills the privacy and price texts and binds the main
 * button to the weekly or monthly purchase, chosen by the first SKU in the remote IAP config. A
 * purchase shows a busy toast and asks the purchase manager to buy; its callback logs timing,
 * price and scene results, then shows the outcome and closes the window on success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using GiftUnityToast;
using DG.Tweening.Plugins.Options;
using DG.Tweening;
using GiftUnityIAP;
using GiftClient;
using Facebook.Unity;
using SysaVo;

public class MemberShipView : WindowViewController
{
    /// <summary>
    /// Seconds DelayToShowCloseButton waits before it reactivates the close button, which then
    /// fades in over one more second.
    /// </summary>
    private const float sCloseButtonDelay = 1f;

    private const string sPrivacyContent = "Diamond Membership offers subscription service with a\u00A03-day free trial:\u00A0$3.99 per week and $9.99 per month. With\u00A0Diamond\u00A0Membership,\u00A0you\u00A0can\u00A0remove\u00A0All\u00A0ADS,\u00A0unlock\u00A0All\u00A0Levels,\u00A0get\u00A0Unlimited\u00A0Free\u00A0Hints,\u00A0and\u00A0Play\u00A0Without\u00A0Internet.\n\tSubscription Notice:\n\t• Payment will be charged to {0} at confirmation of purchase\n\t• Subscription automatically renews unless auto-renew is turned off at least 24-hours before the end of the current period\n\t• Account will be charged for renewal within 24-hours prior to the end of the current period, and identify the cost of the renewal\n\t• Subscriptions may be managed by the user and auto-renewal may be turned off by going to the user's Account Settings after purchase\n\t• Any unused portion of a free trial period, if offered, will be forfeited when the user purchases a subscription to that publication, where applicable\n\t";

	[SerializeField]
	private Text mPrivacyText;

	[SerializeField]
	private GameObject mCloseButton;

	[SerializeField]
	private Text mWeekMembershipTitle;

	[SerializeField]
	private GameObject mWeekMembershipDetail;

	[SerializeField]
	private GameObject mPrivacyContent;

	[SerializeField]
	private Button mWeekMembershipButton;

	[SerializeField]
	private Button mPrivacyButton;

    /// <summary>
    /// Set by ShowMemberShipView after the view is created and read in Start, so it must be
    /// assigned before Start runs; when true the window slides up from below the screen.
    /// </summary>
    [HideInInspector]
	public bool mAnimation = false;

	private PurchaseContents mPurchaseContents;

	/// <summary>
	/// Records how the window was opened. first_force adds separate force-show events in every
	/// click handler and in the purchase callback, and it turns off the per-scene report in
	/// LogBuyScriptionByScene.
	/// </summary>
	[HideInInspector]
	public MemberShipView.MembershipShowPosition mShowPosition;

	public enum MembershipShowPosition
	{
		first_force,
		force,
		in_game
	}

	/// <summary>
	/// Source tag passed to the show-subscription log; OnClickClose also logs a back-to-home event
	/// when the tag equals "click_home_page_get_vip_button".
	/// </summary>
	public string from;

	/// <summary>
	/// Optional title. When it is non-empty, remote config enables it and the user is not VIP, it
	/// replaces the window title and hides the detail text.
	/// </summary>
	[HideInInspector]
	public string SceneButtonTitle;

	//记录从哪个界面打开会Show订阅界面
	public const string s_BuySubscription_FromHint = "buy_subscription_from_unlimited_hint";
	public const string s_BuySubscription_FromHomeButton = "buy_subscription_home_button";
	public const string s_BuySubscription_FromStartForceShow = "buy_subscription_start_force_show";
	public const string s_BuySubscription_FromBackHomeForceShow = "buy_subscription_back_home_force_show";
	public const string s_BuySubscription_FromUnlockGame = "buy_subscription_from_unlock_game";
	public const string s_BuySubscription_FromUnlockChapter = "buy_subscription_from_unlock_chapter";
	public const string s_BuySubscription_FromUnlockStage = "buy_subscription_from_unlock_stage";
	public const string s_BuySubscription_FromNoAds = "buy_subscription_from_no_ads";
	/// <summary>
	/// m_SubscriptionFrom also serves as the event name in LogBuyScriptionByScene;
	/// m_SubscriptionGame is used there only as a prefix for the unlock sources.
	/// </summary>
	private string m_SubscriptionFrom;
	private string m_SubscriptionGame;
	/// <summary>
	/// Layer that OnClickClose and ShowPurchaseResult pass to CloseWindow, so ShowMemberShipView
	/// overwrites it with the layer the window was actually opened on.
	/// </summary>
	int windowType = (int)WindowLayerV2.Window;


	/// <summary>
	/// Sources whose per-scene purchase result gets the game name in front in
	/// LogBuyScriptionByScene.
	/// </summary>
	private List<string> m_GameUnlockEvents = new List<string>(){ s_BuySubscription_FromUnlockGame, s_BuySubscription_FromUnlockChapter, s_BuySubscription_FromUnlockStage };

	public static void ShowMemberShipView(MembershipShowPosition showPosition,string from,
										string subscriptionFrom,string subscriptionGame = null ,
										bool animation = true,string sceneButtonTitle=null,int windowDistance = (int)WindowLayerV2.Window)
	{
		GameObject newGameObject = null;

		// VIP users get the success view on the default window layer, and none of the other
		// arguments are used.
		if (MonoSingleton<PurchaseManager>.Instance.Is_Vip)
		{
			newGameObject = WindowManagerV2.ShowView("MembershipSuccessView" ,
				(int)WindowLayerV2.Window, false, true, true, 0);
		}
		else
		{
            // An add-to-cart event goes to both analytics SDKs only when the window opens from
            // inside a game.
            if (showPosition == MembershipShowPosition.in_game) {
                FB.LogAppEvent (AppEventName.AddedToCart);
				AppsFlyer.trackRichEvent ("added_to_cart",new Dictionary<string, string>());
            }
			newGameObject = WindowManagerV2.ShowView ("MembershipView_Week",
				windowDistance, false, true, true, 0);
			// Start reads mAnimation, mShowPosition, from and SceneButtonTitle, so these fields
			// must be set on the new instance before its Start runs.
			MemberShipView memberShipView = newGameObject.GetComponent<MemberShipView> ();
			memberShipView.mAnimation = animation;
			memberShipView.mShowPosition = showPosition;
			memberShipView.m_SubscriptionFrom = subscriptionFrom;
			memberShipView.m_SubscriptionGame = subscriptionGame;
			memberShipView.from = from;
			memberShipView.SceneButtonTitle = sceneButtonTitle;
			memberShipView.windowType = windowDistance;
		}
	}

	private void Awake()
	{
		this.mPurchaseContents = new PurchaseContents();
		// The privacy text, the price detail and the button binding depend only on constants and
		// remote config, not on the fields that ShowMemberShipView sets later.
		this.mPrivacyText.text = this.PrivacyContentString();
		this.mWeekMembershipDetail.GetComponent<Text> ().text = this.DetailString ();
		// The single button buys whichever plan the first remote SKU names. Any SKU other than the
		// weekly one, including the empty string from an empty list, binds the monthly purchase.
		if (ShouldShowWeekVip ()) {
			mWeekMembershipButton.onClick.AddListener (OnClickWeek);
		} else {
			mWeekMembershipButton.onClick.AddListener (OnClickMonth);
		}
	}

	// Use this for initialization
	private void Start()
	{
		if (mAnimation) {
			// ViewportToWorldPoint at viewport (1,1) and the camera's distance gives the screen's
			// top edge in world y. Negating it puts the window at the bottom edge when the camera
			// is centred on y 0, and a 0.2-second tween then moves it to local y 0.
			Vector3 screenBottom = Camera.main.ViewportToWorldPoint (new Vector3 (1, 1, Mathf.Abs (Camera.main.transform.position.z)));
			this.transform.position = new Vector3(this.transform.position.x, - screenBottom.y, this.transform.position.z);
			this.transform.DOLocalMoveY (0f, 0.2f);
		}
		EventLogger.Instance.LogEvent("show_subscription",string.Empty,string.Empty,null);
        string string_UT = Singleton<EventLogger>.Instance.UTString();
        string weekOrMonth = ShouldShowWeekVip() ? "week" : "month";
        // The logged price is 0 when no product is found, for example when mCurrentSku returns an
        // empty string.
        Product subscriptionPruduct = MonoSingleton<PurchaseManager>.Instance.GetProduct(mCurrentSku());
        double default_subscription_price = subscriptionPruduct != null ? (double)subscriptionPruduct.metadata.localizedPrice : 0;
        CarPuzzlesBehaviorEventsHelper.LogShowSubscription(from, string_UT, weekOrMonth, default_subscription_price, mShowPosition == MembershipShowPosition.first_force);
		// When the title was rewritten, the close button is hidden and only comes back after
		// sCloseButtonDelay.
		bool isShowSceneButtonTitle = ConfigureMembershipButtonTitle ();
        if (isShowSceneButtonTitle)
        {
            mCloseButton.SetActive(false);
            StartCoroutine(DelayToShowCloseButton());
        }
	}

	/// <summary>
	/// Returns true when it rewrote the title, and both paths are skipped for VIP users. A scene
	/// title wins over the remote slogan: with SceneButtonTitle "Unlock" and the scene-title flag
	/// on, the title becomes "Unlock"; with no scene title and m_windows_slogan on, it becomes
	/// m_windows_slogan_text. Each config level is null-checked before use.
	/// </summary>
	private bool ConfigureMembershipButtonTitle()
	{
		LetMeConfigVIPConfig vipConfig = Singleton<GiftConfigCache>.Instance.RemoteConfig != null
		                                 && Singleton<GiftConfigCache>.Instance.RemoteConfig.misc_config != null
		                                 ? Singleton<GiftConfigCache>.Instance.RemoteConfig.misc_config.vip_config : null;
		bool isShowSceneButtonTitle = vipConfig != null
		                              && vipConfig.show_membership_scene_button_title
		                              && !string.IsNullOrEmpty(SceneButtonTitle)
		                              && !MonoSingleton<PurchaseManager>.Instance.Is_Vip;
		bool isUseWindowSloganFromConfig = Singleton<GiftConfigCache>.Instance.RemoteConfig != null
		                                   && Singleton<GiftConfigCache>.Instance.RemoteConfig.misc_config != null
		                                   && Singleton<GiftConfigCache>.Instance.RemoteConfig.misc_config.vip_config != null
		                                   && Singleton<GiftConfigCache>.Instance.RemoteConfig.misc_config.vip_config.m_windows_slogan;
		bool needUpdateTitleContent = isUseWindowSloganFromConfig && !MonoSingleton<PurchaseManager>.Instance.Is_Vip;

		bool isNeedConfigWindowTitle = isShowSceneButtonTitle || needUpdateTitleContent;
		if (isNeedConfigWindowTitle) {
			// The slogan branch needs no null checks here, because reaching it without a scene
			// title requires m_windows_slogan to be true, and that check has already proved every
			// config level non-null.
			string title = isShowSceneButtonTitle
				? SceneButtonTitle
				: Singleton<GiftConfigCache>.Instance.RemoteConfig.misc_config.vip_config.m_windows_slogan_text;
			mWeekMembershipTitle.text = title;
			mWeekMembershipTitle.alignment = TextAnchor.MiddleCenter;
			RectTransform titleRt = mWeekMembershipTitle.GetComponent<RectTransform> ();
			// Centres the title and moves it to local (0,3,0) so it takes the place of the detail
			// line, which is hidden on the next line.
			titleRt.localPosition = new Vector3(0, 3, 0);
			mWeekMembershipDetail.SetActive (false);
		}
		return isNeedConfigWindowTitle;
	}

	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// Closes the layer stored in windowType and then logs the close; the force-show close event is
	/// logged only when the window was opened as first_force.
	/// </summary>
	public void OnClickClose()
	{
		Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
		WindowManagerV2.CloseWindow(windowType);
        EventLogger.Instance.LogEvent("click_subscription","action","close",null);
        if (mShowPosition == MembershipShowPosition.first_force)
        {
            EventLogger.Instance.LogEvent("click_force_show_subscription", "action", "close", null);
        }
        CarPuzzlesBehaviorEventsHelper.LogClickSuscriptionPage("close", mShowPosition == MembershipShowPosition.first_force);

        if (this.from == "click_home_page_get_vip_button")
        {
            CarPuzzlesBehaviorEventsHelper.LogBackToHome("close_subcription", "unknown", "unknown");
        }

    }

	/// <summary>
	/// Opens the privacy policy address held by PurchaseContents.
	/// </summary>
	public void OnClickPrivacy()
	{
		Application.OpenURL (this.mPurchaseContents.mPrivacyURL);
	}

    /// <summary>
    /// OnClickWeek, OnClickMonth and OnClickYear differ only in the SKU they buy and the action
    /// label they log.
    /// </summary>
    public void OnClickWeek()
    {
		Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();

        PurchaseVIP("subscription_vipweek");
        EventLogger.Instance.LogEvent("click_subscription", "action", "week", null);
        if (mShowPosition == MembershipShowPosition.first_force)
        {
            EventLogger.Instance.LogEvent("click_force_show_subscription", "action", "week", null);
        }
		CarPuzzlesBehaviorEventsHelper.LogClickSuscriptionPage("week", mShowPosition == MembershipShowPosition.first_force);
    }

    public void OnClickMonth()
    {
		Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
		PurchaseVIP("subscription_vipmonth");
        EventLogger.Instance.LogEvent("click_subscription", "action", "month", null);
        if (mShowPosition == MembershipShowPosition.first_force)
        {
            EventLogger.Instance.LogEvent("click_force_show_subscription", "action", "month", null);
        }
		CarPuzzlesBehaviorEventsHelper.LogClickSuscriptionPage("month", mShowPosition == MembershipShowPosition.first_force);
    }

    public void OnClickYear()
    {
		Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
        PurchaseVIP("subscription_vipyear");
        EventLogger.Instance.LogEvent("click_subscription", "action", "year", null);
        if (mShowPosition == MembershipShowPosition.first_force)
        {
            EventLogger.Instance.LogEvent("click_force_show_subscription", "action", "year", null);
        }
		CarPuzzlesBehaviorEventsHelper.LogClickSuscriptionPage("year", mShowPosition == MembershipShowPosition.first_force);

    }

	private void PurchaseVIP(string sku)
	{
		// The start time is captured by the purchase callback below, which measures how long the
		// purchase took.
		System.DateTime starTime = System.DateTime.Now;
		GiftUnityToast.UnityToast.Instance.ShowToastActivity(GiftUnityToast.UnityToastPosition.Center);
		//订阅支付
		bool initSuccess = MonoSingleton<PurchaseManager>.Instance.IsInitSuccess;
        Product subscriptionPruduct = MonoSingleton<PurchaseManager>.Instance.GetProduct(sku);
        string loadResult = initSuccess ? "yes" : "no";
        EventLogger.Instance.LogEvent("load_subscription_information","result", loadResult,null);
        // The price is 0 when the product for this SKU is unknown.
        double default_subscription_price = subscriptionPruduct != null ? (double)subscriptionPruduct.metadata.localizedPrice : 0;

        CarPuzzlesBehaviorEventsHelper.LogLoadSubscriptionInfo(initSuccess, ShouldShowWeekVip() ? "week" : "month", default_subscription_price);

		if (initSuccess) {
			MonoSingleton<PurchaseManager>.Instance.OnClickPurchase (sku, (result, product) =>
				{
					GiftUnityToast.UnityToast.Instance.HideToastActivity();
					System.DateTime endTime = System.DateTime.Now;
					System.TimeSpan span = endTime - starTime;
					// Duration is rounded up to whole seconds and capped at 30: 2.3 s logs "3" and
					// 45 s logs "30".
					string payDurationSeconds = span.TotalSeconds > 30 ? "30" : Mathf.CeilToInt((float)span.TotalSeconds).ToString();
					EventLogger.Instance.LogEvent("purchase_subscription_time",
						"time", payDurationSeconds,null);
				
					// "ok" on success, otherwise the error code's name; the logs below use this
					// text.
					string purchaseResult = result.Result ? "ok" : result.ErrorCode.ToString ();
					// The force-show event also needs a product, because it logs the product's
					// localized price string joined to the result with an underscore.
					if (mShowPosition == MemberShipView.MembershipShowPosition.first_force && product != null) {
						EventLogger.Instance.LogEvent ("buy_subscription_from_force_show",
							"result", product.metadata.localizedPriceString + "_" + purchaseResult, null);
					}
                    string weekOrMonth = ShouldShowWeekVip() ? "week" : "month";
                    double subscription_price = product == null ? 0 : (double)product.metadata.localizedPrice;
                    string subscription_currency = product == null ? "unknown" : product.metadata.isoCurrencyCode;
                    CarPuzzlesBehaviorEventsHelper.LogBuySubscription(purchaseResult, weekOrMonth, subscription_price, subscription_currency, mShowPosition == MemberShipView.MembershipShowPosition.first_force);
                    LogBuyScriptionByScene(result.Result, result.ErrorCode.ToString());
					ShowPurchaseResult(result);
				});
		} else {
			GiftUnityToast.UnityToast.Instance.HideToastActivity();
			GiftUnityToast.UnityToast.Instance.ShowToast("Error，please retry latter",2);
		}
	}

	/// <summary>
	/// Only PurchaseSuccess shows "Success" and closes the window. An invalid receipt gets a
	/// generic retry toast, and any other code shows the result's own error message.
	/// </summary>
	private void ShowPurchaseResult(GiftIAPPurchaseResult result)
	{
        if (result.ErrorCode == GiftIAPPurchaseErrorCode.PurchaseSuccess)
		{
			GiftUnityToast.UnityToast.Instance.ShowToast("Success",2);
			
			WindowManagerV2.CloseWindow(windowType);
		}
		else if (result.ErrorCode == GiftIAPPurchaseErrorCode.InvalidReceipt)
		{
			GiftUnityToast.UnityToast.Instance.ShowToast("Error, please retry latter",2);
		}
		else
		{
			GiftUnityToast.UnityToast.Instance.ShowToast(result.ErrorMessage,2);
		}
	}

	/// <summary>
	/// After the delay, activates the close button and fades its child Image from transparent to
	/// opaque over one second; the child must be named "Image".
	/// </summary>
	private IEnumerator DelayToShowCloseButton ()
	{
		yield return new WaitForSeconds (sCloseButtonDelay);
		mCloseButton.SetActive (true);
		Image closeImage = mCloseButton.transform.Find ("Image").GetComponent<Image> ();
		closeImage.color = new Color (1f, 1f, 1f, 0);
		closeImage.DOFade (1f, 1f);
	}

	/// <summary>
	/// Builds the price line from the first remote IAP entry. A weekly SKU shows that entry's price
	/// per week, a monthly SKU shows it per month, and any other SKU falls back to 9.99 per month.
	/// A weekly price of 3.99 gives "3-day free,then $3.99 per week".
	/// </summary>
	private string DetailString()
	{
		string result = null;
		if (ShouldShowWeekVip ()) {
			result = string.Format("3-day free,then ${0:G} per {1}", Singleton<GiftConfigCache>.Instance.RemoteConfig.iap_config.iap_list[0].price, "week");
		} else {
            double monthPrice = ShouldShowMonthVip() ? Singleton<GiftConfigCache>.Instance.RemoteConfig.iap_config.iap_list[0].price : 9.99;
			result = string.Format("3-day free,then ${0:G} per {1}", monthPrice, "month");
		}
		return result;
	}

	private string PrivacyContentString()
	{
		return string.Format(sPrivacyContent, "Google Play");
	}

	/// <summary>
	/// Returns the first remote IAP entry's SKU, or an empty string when the list is null or empty;
	/// an empty string makes both ShouldShow checks false.
	/// </summary>
	private string mCurrentSku()
	{
		GiftIAPConfig iapConfig = Singleton<GiftConfigCache>.Instance.RemoteConfig.iap_config;
		if (iapConfig.iap_list != null && iapConfig.iap_list.Count > 0)
		{
			return iapConfig.iap_list[0].sku;
		}
		return string.Empty;
	}

	private bool ShouldShowWeekVip()
	{
		return mCurrentSku().Equals("subscription_vipweek");
	}

	private bool ShouldShowMonthVip()
	{
		return mCurrentSku().Equals("subscription_vipmonth");
	}

	/// <summary>
	/// Logs under the event name held in m_SubscriptionFrom. It is skipped for first_force opens,
	/// for an empty source and for the start force-show source. The result is the plan plus the
	/// outcome: an unlock-stage source with game "g" and a successful weekly buy logs "g_week_ok".
	/// </summary>
	private void LogBuyScriptionByScene(bool success, string errorMessage)
	{
        bool isNeedShowBuyReport = mShowPosition != MembershipShowPosition.first_force && 
                                   !string.IsNullOrEmpty(m_SubscriptionFrom) && 
                                   m_SubscriptionFrom != s_BuySubscription_FromStartForceShow;
        if (isNeedShowBuyReport)
		{
            string result = ShouldShowWeekVip() ? "week" : "month";
            result += success ? "_ok" : ("_" + errorMessage);
			if (m_GameUnlockEvents.Contains (m_SubscriptionFrom)) {
				result = result.Insert (0, m_SubscriptionGame + "_");
			}
			EventLogger.Instance.LogEvent(m_SubscriptionFrom, "result", result, null);
		}
	}
}

/// <summary>
/// Holds the privacy policy address that OnClickPrivacy opens; the constructor sets it.
/// </summary>
public class PurchaseContents
{
	public PurchaseContents ()
	{
         mPrivacyURL = "https://app-privacy.example/privacy-policy/";
	}

	public string mPrivacyURL;
}
