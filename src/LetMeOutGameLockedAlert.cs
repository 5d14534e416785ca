/*
 * Shows a locked-content alert with close, unlock-by-video or VIP, and unlock-by-coin buttons,
 * sizing itself to its message. Callers set callbacks with BindActions and the text and alert type
 * with FillAlert, which prices the unlock from the game type's price config and reruns the layout.
 * Hiding or showing the coin button switches between two sets of bottom offsets and also
 * relayouts. Awake caches the rect transforms and the unlock button height used by
 * ReCalculateLayout, so layout depends on Awake having run. Clicks play a sound and invoke the
 * bound callbacks, and the coin callback gets a price recomputed at click time.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LetMeOutGameLockedAlert : MonoBehaviour
{
    [SerializeField]
    private LetMeOutGameLockedAlertLayout m_Layout;

    [SerializeField]
    private Button closeBtn;
    [SerializeField]
    private Text body;
    [SerializeField]
    private Button unlockWithVideoBtn;
    [SerializeField]
    private RectTransform unlockWithVideoContainer;
    [SerializeField]
    private Button unlockVipButon;
    [SerializeField]
    private RectTransform unlockVipButtonContainer;

    [SerializeField]
    private Button m_CoinBtn;
    [SerializeField]
    private RectTransform m_CoinBtnContainer;
    [SerializeField]
    private Text m_CoinValueText;

    private RectTransform m_RectTransform;
    private RectTransform m_TextRectTransform;
    private float m_VipButtonHeight = 0;

    private Action mCloseHandler;
    private Action mUnlockAction;
    private Action<int> m_UnlcokByCoinAction;

    private UserCoinManager.GameTypeForCoin m_GameType;
    private LetMeOutGameLockedAlertType m_AlertType;
    /// <summary>
    /// Selects which pair of bottom offsets ReCalculateLayout applies.
    /// </summary>
    private bool m_ShouldShowCoinButton = true;

    public void HideCoinButton()
    {
        m_CoinBtnContainer.gameObject.SetActive(false);
        m_ShouldShowCoinButton = false;
        ReCalculateLayout();
    }

    public void ShowCoinButton()
    {
        m_CoinBtnContainer.gameObject.SetActive(true);
        m_ShouldShowCoinButton = true;
        ReCalculateLayout();
    }

    public void BindActions(Action closeAction, Action unlockAction, Action<int> unlockByCoinAction, bool isVideoUnlock = true)
    {
        // The close button is visible only when a close callback is supplied; Awake keeps it
        // hidden until then.
        closeBtn.gameObject.SetActive(closeAction != null);
        mCloseHandler = closeAction;
        mUnlockAction = unlockAction;
        m_UnlcokByCoinAction = unlockByCoinAction;

        // Exactly one of the two unlock containers is shown, chosen by isVideoUnlock.
        unlockVipButtonContainer.gameObject.SetActive(!isVideoUnlock);
        unlockWithVideoContainer.gameObject.SetActive(isVideoUnlock);
    }

    public void FillAlert(string msg, GameSelectionController controller, LetMeOutGameLockedAlertType alertType)
    {
        m_GameType = InstanceHolder.CoinManager.GetCoinGameTypeFromGameSelection(controller);
        FillAlert(msg, m_GameType, alertType);
    }

    public void FillAlert(string msg, UserCoinManager.GameTypeForCoin gameType,  LetMeOutGameLockedAlertType alertType)
    {
        this.m_GameType = gameType;
        this.m_AlertType = alertType;

        body.text = msg;
        // A price of int.MaxValue is shown when the alert type matches no case in GetUnlockPrice.
        m_CoinValueText.text = GetUnlockPrice(m_GameType, m_AlertType).ToString();

        ReCalculateLayout();
    }

    private void ReCalculateLayout()
    {
        // preferredHeight reflects the current text, so FillAlert sets body.text before calling
        // this. Height is the top offset plus the text height plus the bottom offset; for example,
        // 60 + 120 + 180 = 360.
        float textHeight = body.preferredHeight;
        float myHeight = m_Layout.ContentTextTopOffset + textHeight + 
            (m_ShouldShowCoinButton ? m_Layout.ConetntTextNormalBottomOffset : m_Layout.ConetntTextHiddenCoinBottomOffset);        
        m_RectTransform.sizeDelta = new Vector2(m_RectTransform.sizeDelta.x, myHeight);
        // Continuing the example with pivot.y 0.5, button height 80 and bottom offset 50:
        // unlockTop = 180 - 40 - 50 = 90, so the containers sit at y = -90.
        float unlockTop = m_RectTransform.sizeDelta.y * m_RectTransform.pivot.y - m_VipButtonHeight * 0.5f - 
            (m_ShouldShowCoinButton ? m_Layout.VipButtonNormalBottomOffset : m_Layout.VipButtonHiddenCoinBottomOffset);
        if (unlockWithVideoContainer != null)
        {
            unlockWithVideoContainer.localPosition = new Vector3(0, -unlockTop, 0);
        }
        if (unlockVipButtonContainer != null)
        {
            unlockVipButtonContainer.localPosition = new Vector3(0, -unlockTop, 0);
        }
    }

    private int GetUnlockPrice(UserCoinManager.GameTypeForCoin gameType, LetMeOutGameLockedAlertType alertType){
        GiftClient.GamePriceConfig priceConfig = InstanceHolder.CoinManager.GetGamePriceConfig(gameType);
    	switch(alertType){
            case LetMeOutGameLockedAlertType.GameLocked:
                return priceConfig.game_price;
            case LetMeOutGameLockedAlertType.ChapterLocked:
                return priceConfig.chapter_price;
            case LetMeOutGameLockedAlertType.StageLocked:
                return priceConfig.stage_price;
    	}
    	// Any alert type not listed above yields int.MaxValue.
    	return int.MaxValue;
    }

    void Awake()
    {
        closeBtn.onClick.AddListener(onCloseClicked);
        if(unlockWithVideoBtn != null)
        {
            unlockWithVideoBtn.onClick.AddListener(onVIPClicked);
        }
        if (unlockVipButon != null)
        {
            unlockVipButon.onClick.AddListener(onVIPClicked);
        }

        m_CoinBtn.onClick.AddListener(OnClickCoinButton);
        closeBtn.gameObject.SetActive(false);

        m_RectTransform = GetComponent<RectTransform>();
        m_TextRectTransform = body.GetComponent<RectTransform>();
        // Height comes from the VIP container if it is assigned, otherwise from the video
        // container; it stays 0 if neither is assigned.
        if (unlockVipButtonContainer != null)
        {
            m_VipButtonHeight = unlockVipButtonContainer.sizeDelta.y;
        }
        else if (unlockWithVideoContainer != null)
        {
            m_VipButtonHeight = unlockWithVideoContainer.sizeDelta.y;
        }
     }

    private void onCloseClicked()
    {
        InstanceHolder.CommonSoundPlayer.PlayButtonClickSound();
        if (mCloseHandler != null)
        {
            mCloseHandler();
        }
    }

    private void onVIPClicked()
    {
        InstanceHolder.CommonSoundPlayer.PlayButtonClickSound();
        if(mUnlockAction != null){
            mUnlockAction();
        }
    }

    private void OnClickCoinButton()
    {
        InstanceHolder.CommonSoundPlayer.PlayButtonClickSound();
        // The price is recomputed from the type and alert type stored by the last FillAlert call.
        int price = GetUnlockPrice(m_GameType, m_AlertType);
        if(m_UnlcokByCoinAction != null)
        {
            m_UnlcokByCoinAction(price);
        }
    }
}
