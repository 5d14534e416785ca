/*
 * Membership success window that shows the subscription terms and offers close and privacy-policy
 * buttons. Awake fills the terms text by formatting a fixed template with the store name. It also
 * creates the PurchaseContents that supplies the privacy URL, so both are ready before any button
 * can be clicked. Closing plays the shared click sound and closes the Window layer.
 */
using DG.Tweening;
using EazyTools.SoundManager;
using UnityEngine;
using UnityEngine.UI;
using SysaVo;

public class MemberShipSuccessView : MonoBehaviour
{
    /* what's inside of MemberShip */

    private const string sPrivacyContent = "Diamond Membership offers subscription service with a\u00A03-day free trial:\u00A0$3.99 per week and $9.99 per month. With\u00A0Diamond\u00A0Membership,\u00A0you\u00A0can\u00A0remove\u00A0All\u00A0ADS,\u00A0unlock\u00A0All\u00A0Levels,\u00A0get\u00A0Unlimited\u00A0Free\u00A0Hints,\u00A0and\u00A0Play\u00A0Without\u00A0Internet.\n\tSubscription Notice:\n\t\u2022 Payment will be charged to {0} at confirmation of purchase\n\t\u2022 Subscription automatically renews unless auto-renew is turned off at least 24-hours before the end of the current period\n\t\u2022 Account will be charged for renewal within 24-hours prior to the end of the current period, and identify the cost of the renewal\n\t\u2022 Subscriptions may be managed by the user and auto-renewal may be turned off by going to the user's Account Settings after purchase\n\t\u2022 Any unused portion of a free trial period, if offered, will be forfeited when the user purchases a subscription to that publication, where applicable\n\t";

    [SerializeField]
    private Text mPrivacyText;
    private PurchaseContents mPurchaseContents;

    [SerializeField]
    private GameObject mPrivacyContent;

    void Awake()
    {
        mPurchaseContents = new PurchaseContents();
        // The text is set once here, since the store name does not change while the view lives.
        mPrivacyText.text = PrivacyContentString();
    }

    string PrivacyContentString()
    {
        // The template's only placeholder is {0}, so the result reads "Payment will be charged to
        // Google Play ..."; the non-breaking spaces in the template keep the offer phrases from
        // splitting across lines.
        return string.Format(sPrivacyContent, "Google Play");
    }
    /* what's inside of MemberShip end */

    public void OnClickClose()
    {
        // The click sound is skipped silently when sound is turned off in settings.
        Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
        WindowManagerV2.CloseWindow((int)WindowLayerV2.Window);
    }

    public void OnClickPrivacy()
    {
        Application.OpenURL(mPurchaseContents.mPrivacyURL);
    }
}
