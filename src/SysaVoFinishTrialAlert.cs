/*
 * Popup shown when a stage's free trial ends, offering membership, a coin purchase of the stage,
 * or a return to chapter selection. ShowFreeTrialEndAlert opens it, stores chapter and stage,
 * shows or hides the coin button depending on GameSelection, fills the stage price and binds
 * handlers; Awake has already tied the buttons to dispatchers that call those handlers. Showing or
 * hiding the coin button resizes the container around the body text and moves the VIP button.
 * Closing turns the background opaque over the content while the chapter selection view is swapped
 * in behind it.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;

public class SysaVoFinishTrialAlert : WindowViewController {
    [SerializeField]
    private Image m_Bg;
    [SerializeField]
    private RectTransform m_Container;
    [SerializeField]
    private LetMeOutGameLockedAlertLayout m_Layout;
    [SerializeField]
    private Button closeBtn;
    [SerializeField]
    private Text body;
    [SerializeField]
    private Button unlockVipButon;
    [SerializeField]
    private RectTransform unlockVipBtnContainer;
    [SerializeField]
    private Button m_CoinBtn;
    [SerializeField]
    private RectTransform m_CoinBtnContainer;
    [SerializeField]
    private Text m_CoinValueText;

    /// <summary>
    /// Captured once in Awake from the coin button container's height, then reused by every layout
    /// pass.
    /// </summary>
    private float m_VipButtonHeight;
    private bool m_ShouldShowCoinButton = true;
    private Action mCloseHandler;
    private Action mUnlockAction;
    private Action<int> m_UnlcokByCoinAction;
    private UserCoinManager.GameTypeForCoin m_GameType;
    private LetMeOutGameLockedAlertType m_AlertType;

    public GameSelectionController GameSelection;
    public int chapter;
    public int stage;

    public override bool IsOpaque() {
        return false;
    }

    void Awake() {
        closeBtn.onClick.AddListener(onCloseClicked);
        unlockVipButon.onClick.AddListener(onVIPClicked);
        m_CoinBtn.onClick.AddListener(OnClickCoinButton);

        m_VipButtonHeight = m_CoinBtnContainer.sizeDelta.y;
    }
    void Start() {
        
    }

    public void DisappearWithAnimation(Action completion) {
        AlertEffectPlayer.PlayDisappearAnimation.Invoke(m_Bg, m_Container.gameObject, completion);
    }
    public void ScaleOutContentAndMakeBGOpaque(Action completion) {
        // The content shrinks with an InBack ease while the background, switched to plain black at
        // 0.4 alpha, fades to fully opaque. Completion runs from a timer of the same 0.3 seconds,
        // not from the tweens.
        var duration = 0.3f;
        m_Bg.sprite = null;
        m_Bg.color = new Color(0, 0, 0, 0.4f);
        m_Bg.DOFade(1, duration);
        m_Container.DOScale(0, duration).SetEase(Ease.InBack);
        MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(completion, duration);
    }
    public void FadeOutBG(Action completion) {
        var duration = 0.2f;
        m_Bg.DOFade(0, duration);
        MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(completion, duration);
    }
    public void HideCoinButton() {
        m_CoinBtnContainer.gameObject.SetActive(false);
        m_ShouldShowCoinButton = false;
        ReCalculateLayout();
    }
    public void ShowCoinButton() {
        m_CoinBtnContainer.gameObject.SetActive(true);
        m_ShouldShowCoinButton = true;
        ReCalculateLayout();
    }

    public void FillAlert(UserCoinManager.GameTypeForCoin GameType, LetMeOutGameLockedAlertType AlertType) {
        m_GameType = GameType;
        m_AlertType = AlertType;
        m_CoinValueText.text = GetUnlockPrice(GameType, AlertType).ToString();
    }
    private void ReCalculateLayout() {
        //1.计算高度
        var contentHeight = body.preferredHeight;

        // Example: a top offset of 100, body height 200 and a normal bottom offset of 150 give a
        // container 450 tall.
        var tmpHeight =
            m_Layout.ContentTextTopOffset
            + contentHeight
            + (m_ShouldShowCoinButton ? m_Layout.ConetntTextNormalBottomOffset : m_Layout.ConetntTextHiddenCoinBottomOffset);
        
        m_Container.sizeDelta = new Vector2(m_Container.sizeDelta.x, tmpHeight);

        // With that 450 height, pivot y 0.5, a button height of 120 and a bottom offset of 40, the
        // target is 225 - 60 - 40 = 125, and the button sits at local y -125.
        var vipBtnTargetY =
            m_Container.sizeDelta.y * m_Container.pivot.y
            - m_VipButtonHeight * 0.5f
            - (m_ShouldShowCoinButton ? m_Layout.VipButtonNormalBottomOffset : m_Layout.VipButtonHiddenCoinBottomOffset);
        
        if (unlockVipBtnContainer != null)
            unlockVipBtnContainer.localPosition = new Vector3(0f, -vipBtnTargetY, 0);
    }
    private int GetUnlockPrice(UserCoinManager.GameTypeForCoin gameType, LetMeOutGameLockedAlertType alertType) {
        var price = InstanceHolder.CoinManager.GetGamePriceConfig(gameType);
        switch (alertType) {
            case LetMeOutGameLockedAlertType.GameLocked:
            return price.game_price;
            case LetMeOutGameLockedAlertType.ChapterLocked:
            return price.chapter_price;
            case LetMeOutGameLockedAlertType.StageLocked:
            return price.stage_price;
        }
        // Any other alert type yields int.MaxValue, so the coin check fails for every smaller
        // balance and the shop opens instead.
        return int.MaxValue;
    }

    void onCloseClicked() {
        InstanceHolder.CommonSoundPlayer.PlayButtonClickSound();
        // Each dispatcher does nothing until BindActions has set its handler.
        if (mCloseHandler != null)
            mCloseHandler();
    }

    void onVIPClicked() {
        InstanceHolder.CommonSoundPlayer.PlayButtonClickSound();
        if (mUnlockAction != null)
            mUnlockAction();
    }

    void OnClickCoinButton() {
        InstanceHolder.CommonSoundPlayer.PlayButtonClickSound();
        var price = GetUnlockPrice(m_GameType, m_AlertType);
        if (m_UnlcokByCoinAction != null)
            m_UnlcokByCoinAction(price);
    }
    public static void ShowFreeTrialEndAlert(int chapter, int stage, GameSelectionController gameSelection) {
        SysaVoFinishTrialAlert alert = WindowManagerV2.ShowPopUpView("SysaVoFinishTrialAlert").GetComponent<SysaVoFinishTrialAlert>();
        alert.chapter = chapter;
        alert.stage = stage;
        // CanUnlockStage decides whether the coin option appears; both show and hide also
        // recalculate the layout.
        var canUnlock = gameSelection.CanUnlockStage(chapter, stage);
        if (canUnlock) {
            alert.ShowCoinButton();
        } else {
            alert.HideCoinButton();
        }
        alert.FillAlert(UserCoinManager.GameTypeForCoin.Letmeout, LetMeOutGameLockedAlertType.StageLocked);
        alert.BindActions();
        // GameSelection is only read after a button press, by the coin unlock and the chapter view
        // setup.
        alert.GameSelection = gameSelection;
    }

    public void BindActions() {
        closeBtn.gameObject.SetActive(true);
        mCloseHandler = closeFreeTrialEndAlert;
        mUnlockAction = mShowUnlockVIP;
        m_UnlcokByCoinAction = mUnlockWithCoins;
    }

    void closeFreeTrialEndAlert() {
        
        // Removes the VIP subscription taken in mShowUnlockVIP so a later activation cannot close
        // the view again; removing a handler that was never added does nothing.
        PurchaseManager.Instance.VIPActivated -= observeVIPActivated;
        ScaleOutContentAndMakeBGOpaque(mShowStageSelectionView);
    }

    void mShowStageSelectionView() {
        WindowManagerV2.CloseView((int)WindowLayerV2.Window);
        LetMeOutChapterSelectionView chapterSelectView = null;
        // When the game selection view is on top it is closed too. The chapter view is then opened
        // only if it is not already in the window stack; otherwise the existing one, found by
        // object name, is scrolled to the lowest playable stage.
        if (WindowManagerV2.GetTopView((int)WindowLayerV2.Window).Name == "SlideCarSelectGameView") {
            WindowManagerV2.CloseView((int)WindowLayerV2.Window);
            if (WindowManagerV2.GetViewIndex("SlideCarSelectChapterView", (int)WindowLayerV2.Window) < 0) {
                chapterSelectView = WindowManagerV2.ShowView("SlideCarSelectChapterView", (int)WindowLayerV2.Window, true).GetComponent<LetMeOutChapterSelectionView>();
                chapterSelectView.GameSelection = GameSelection;
                chapterSelectView.MoveToMinPlayableStage();
            } else {
                chapterSelectView = GameObject.Find("SlideCarSelectChapterView").GetComponent<LetMeOutChapterSelectionView>();
                chapterSelectView.MoveToMinPlayableStage();
            }
        } else {
            chapterSelectView = WindowManagerV2.ShowView("SlideCarSelectChapterView", (int)WindowLayerV2.Window, true).GetComponent<LetMeOutChapterSelectionView>();
            chapterSelectView.GameSelection = GameSelection;
            chapterSelectView.MoveToMinPlayableStage();
        }
        // After 0.1 seconds the opaque background fades over 0.2 seconds, and then CloseView is
        // called with no layer argument.
        MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(()=>{
            FadeOutBG(()=>{
                WindowManagerV2.CloseView();
            });
        }, 0.1f);
    }

    void mShowUnlockVIP() {
        // Subscribes before opening membership so the alert disappears and closes itself once VIP
        // becomes active.
        PurchaseManager.Instance.VIPActivated += observeVIPActivated;
        MemberShipView.ShowMemberShipView(MemberShipView.MembershipShowPosition.in_game, "free_trial_end_alert", "buy_subscription_from_unlock_game", "let_me_out", true, null, -1);
    }
    
    void mUnlockWithCoins(int price) {
        if (InstanceHolder.CoinManager.Coins >= price) {
            // The stage is unlocked before the coins are taken. With too few coins the shop opens
            // and this alert stays open.
            GameSelection.UnlockStagePermanently(chapter, stage);
            InstanceHolder.CoinManager.DecreaseCoins(price);
            DisappearWithAnimation(()=>{
                WindowManagerV2.CloseView();
            });
        } else {
            SysaVo.PurchaseStoreView.ShowShopView("free_trial_end_alert", true);
        }
    }

    void observeVIPActivated() {
        DisappearWithAnimation(()=>{
            WindowManagerV2.CloseView();
        });
    }
}
