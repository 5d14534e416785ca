/*
 * Drives the level-clear screen. Start hides and disables the buttons, records level progress,
 * then starts one of two timed coroutine chains. A negative GameGlobalIndex skips the chest and
 * just slides in the next-game button. Otherwise the banner rises and the chest slider tweens to
 * the stored progress; a full chest then leads to the chest animations and the open-chest button,
 * and anything less leads to the next-game button reveal. Update keeps the percentage label in
 * step with the slider, and leaving goes through ProcceedToNextGame.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GiftVideoAds;
using SysaVo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start reads the public fields, so whoever opens this view must assign them before Start runs.
/// </summary>
public class SlideCarGameClearance : WindowViewController
{

    [SerializeField] private Button nextGameBtn;
    [SerializeField] private Button openChestBtn;
    [SerializeField] private Image nextBtnShadowImg;
    [SerializeField] private Image watchVideoBtnShadowImg;
    [SerializeField] private Slider chestPogress;
    [SerializeField] private Text hintText;
    [SerializeField] private Image nextBtnDisabaleImg;
    [SerializeField] private Image openBtnDisabaleImg;
    [SerializeField] private Image gratingImg;
    [SerializeField] private Image hintImg;
    [SerializeField] private Image bgImage;
    [SerializeField] private Text pogressText;
    [SerializeField] private DailyPuzzleClearanceViewNextBtn nextGameBtnContent;
    [SerializeField] private RectTransform bannerAnimationObj;
    [SerializeField] private Animator chestProgressAnimation;
    [SerializeField] private Animator chestMoveToCenterAnimation;
    [SerializeField] private Animator chestShakeAnimation;
    [SerializeField] private Text nextBtnText;
    [SerializeField] private Image nextBtnIcon;
    /// <summary>
    /// Start sets RewardPlace on it right away, so this component must be on the same GameObject.
    /// </summary>
    private VideoDoubleRewardControl m_DoubleRewardControl;
    private int m_RewardCoins;
    
    public GameSelectionController GameSelection;
    public bool IsFirstFinishThisGameLevel;
    /// <summary>
    /// Negative values select the no-chest path in Start and skip progress recording. The next
    /// level is this plus one, so 4 gives 5.
    /// </summary>
    public int GameGlobalIndex;
    int mNextGameGlobalIndex;
    public System.Action<bool> NextGameAction;
    public int HintsUsed;
    public int StartCoin;
    private bool ShouldShowChest;
    /// <summary>
    /// Handed to the double-reward control as its RewardPlace.
    /// </summary>
    public string from;

    void Start()
    {
        // Zero-duration fades hide the buttons and their overlays at once; the coroutines fade
        // them back in.
        nextGameBtn.GetComponent<Image>().DOFade(0, 0);
        openChestBtn.GetComponent<Image>().DOFade(0, 0);
        nextGameBtn.interactable = false;
        openChestBtn.interactable = false;
        nextBtnDisabaleImg.GetComponent<Image>().DOFade(0, 0);
        openBtnDisabaleImg.GetComponent<Image>().DOFade(0, 0);
        nextBtnShadowImg.GetComponent<Image>().DOFade(0, 0);
        chestPogress.interactable = false;
        ShouldShowChest = false;

        mNextGameGlobalIndex = GameGlobalIndex + 1;
        nextGameBtnContent.CurrentGameIndex = GameGlobalIndex;
        nextGameBtnContent.NextGameIndex = mNextGameGlobalIndex;
        
        m_DoubleRewardControl = GetComponent<VideoDoubleRewardControl>();
        m_DoubleRewardControl.RewardPlace = from;

        // The slider is filled from the progress stored before this level is counted below, so the
        // banner coroutine later animates from the old value to the new one.
        chestPogress.value = Singleton<OpenChestManager>.Instance.CurrentOpenChestProgress;

        Debug.Log("进度条：" + chestPogress.value);
        Debug.Log("当前游戏关卡："+GameGlobalIndex);
        // Progress is recorded only on a first clear of a real level, so replays and negative
        // indexes leave the chest unchanged.
        if (IsFirstFinishThisGameLevel && GameGlobalIndex>=0)
        {
            Singleton<LetMeOutRateManager>.Instance.DidPassANewLevel();
            Singleton<OpenChestManager>.Instance.DidFinishGameForCurrentChest();
        }

        if (GameGlobalIndex < 0)
        {
            chestPogress.gameObject.SetActive(false);
            StartCoroutine(GuideNextButtonShowTime(nextGameBtn, 1.8f));
            nextGameBtnContent.updatebuttontext();
            
        }
        else
        {
            StartCoroutine(bannerAnimationUpAfterAnimation());
            ShouldShowChest = true;
        }

        gratingImg.transform.DOLocalMoveX(-400,0);
        nextGameBtn.onClick.AddListener(onNextGameClicked);
        openChestBtn.onClick.AddListener(onOpenChestBtnClicked);
        Singleton<SysaVoSoundPlayer>.Instance.PlayBGM();

        // game report
        int CoinChange = StartCoin - InstanceHolder.CoinManager.Coins;
        CarPuzzlesBehaviorEventsHelper.LogDidFinishGame(
            GameSelection.GameName(),
            GameGlobalIndex,
            HintsUsed,
            "main_game",
            CoinChange,
            InstanceHolder.CoinManager.Coins
        );
    }

    public override bool IsOpaque()
    {
        return false;
    }

    /// <summary>
    /// Timeline: a 2 s wait, then the banner moves up over 0.2 s. The progress widget appears 0.1 s
    /// later, and 0.25 s after that the slider tweens for 0.25 s. The chest step runs 0.3 s later.
    /// </summary>
    IEnumerator bannerAnimationUpAfterAnimation()
    {
        yield return new WaitForSeconds(2f);
        bannerAnimationObj.transform.DOLocalMove(new Vector2(0, 153), 0.2f);
        bannerAnimationObj.GetComponent<Animator>().SetTrigger("startAnimation");
        yield return new WaitForSeconds(0.1f);
        chestProgressAnimation.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.25f);
        // The target is at least 0.15, so a nearly empty chest still shows some fill: stored
        // progress 0.05 tweens to 0.15.
        float progress = System.Math.Max(0.15f, Singleton<OpenChestManager>.Instance.CurrentOpenChestProgress);
        DOTween.To(()=> chestPogress.value,x=>chestPogress.value = x,progress,0.25f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.3f);
        StartCoroutine(showOpenChestAnimation());
    }

    IEnumerator showOpenChestAnimation()
    {
        // Full chest: the slider highlights for 0.9 s, then the move-to-center animation plays for
        // 0.4 s, then the shaking chest shows. The open-chest button slides in after a further 1.2
        // s.
        if (Singleton<OpenChestManager>.Instance.CurrentOpenChestProgress>=1){
            chestProgressAnimation.SetTrigger("IsSliderHighLightAnimation");
            yield return new WaitForSeconds(0.9f);
            chestProgressAnimation.gameObject.SetActive(false);
            chestMoveToCenterAnimation.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.4f);
            chestMoveToCenterAnimation.gameObject.SetActive(false);
            chestShakeAnimation.gameObject.SetActive(true);
            openChestBtn.gameObject.SetActive(true);
            openBtnDisabaleImg.gameObject.SetActive(false);
            StartCoroutine(GuideNextButtonShowTime(openChestBtn, 1.2f));
            Singleton<OpenChestManager>.Instance.DidOpenChest();
            Singleton<EventLogger>.Instance.LogEvent("open_chest", "chest_info", "level_pass_chest");

            Singleton<EventLogger>.Instance.calEvent("get_hint", "unknown", "unknown", m_RewardCoins);
        }
        else
        {
            // Not full: the next-game button stays hidden and locked, and its reveal starts half a
            // second later.
            nextGameBtn.GetComponent<Image>().DOFade(0, 0);
            nextBtnDisabaleImg.GetComponent<Image>().DOFade(0, 0);
            nextBtnShadowImg.GetComponent<Image>().DOFade(0, 0);
            nextGameBtn.interactable = false;
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(showButtonAnimation());
        }
    }
    /// <summary>
    /// Parks the button's parent just below the screen, waits delayTime, then fades the button in,
    /// enables it and slides the parent up to -550. With a screen 1920 pixels high the start is
    /// -960 - 50 = -1010.
    /// </summary>
    IEnumerator GuideNextButtonShowTime(Button btn,float delayTime)
    {
        var nextBtnOriginY = -Screen.height / 2 - 50;
        btn.transform.parent.GetComponent<RectTransform>().localPosition = new Vector2(0, nextBtnOriginY);
        yield return new WaitForSeconds(delayTime);
        btn.transform.parent.gameObject.SetActive(true);
        btn.GetComponent<Image>().DOFade(1, 0.2f);
        btn.interactable = true;
        btn.transform.parent.DOLocalMoveY(-550, 0.2f).SetEase(Ease.OutQuart);
    }
    /// <summary>
    /// Same slide-in as GuideNextButtonShowTime with no delay. After 0.4 s the button squashes
    /// vertically and springs back, and the label updates when the shadow squash completes. The
    /// button becomes clickable only after about 1 s in total.
    /// </summary>
    IEnumerator showButtonAnimation()
    {
        var nextBtnOriginY = -Screen.height / 2 - 50;
        nextGameBtn.transform.parent.GetComponent<RectTransform>().localPosition = new Vector2(0, nextBtnOriginY);
        nextGameBtn.transform.parent.gameObject.SetActive(true);
        nextGameBtn.GetComponent<Image>().DOFade(1, 0.2f);
        nextBtnDisabaleImg.GetComponent<Image>().DOFade(1, 0.2f);
        nextBtnShadowImg.GetComponent<Image>().DOFade(1, 0.2f);
        nextGameBtn.transform.parent.DOLocalMoveY(-550, 0.2f).SetEase(Ease.OutQuart);
        yield return new WaitForSeconds(0.4f);
        var sqe = DOTween.Sequence();
        sqe.Append(nextGameBtn.GetComponent<RectTransform>().DOScaleY(0, 0.3f)).Insert(0,
            nextBtnShadowImg.GetComponent<RectTransform>().DOScaleY(0, 0.3f).OnComplete(() =>
            {
                nextGameBtnContent.updatebuttontext();
                nextBtnDisabaleImg.gameObject.SetActive(false);
            })).SetEase(Ease.OutBack);

        yield return new WaitForSeconds(0.1f);
        nextGameBtn.GetComponent<RectTransform>().DOScaleY(1, 0.2f).SetEase(Ease.OutBack);
        nextBtnShadowImg.GetComponent<RectTransform>().DOScaleY(1, 0.2f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.5f);
        nextGameBtn.interactable = true;

    }

    /// <summary>
    /// Rebuilds the percentage label each frame from the slider, so it follows the tween.
    /// </summary>
    void Update()
    {
        float val;
        // A value of exactly 0.15 shows as 10%. Any other value is rounded, so 0.426 shows 43%.
        if (chestPogress.value==0.15f)
        {
            val = 0.1f;
        }else
        {
            val = chestPogress.value;
        }
        
        
        pogressText.text = (System.Math.Round(val*100)).ToString()+"%";
    }

    IEnumerator openChestAfterNextButtonShow()
    {
        yield return new WaitForSeconds(0.01f);
        RectTransform nextGameButtonTransform = nextGameBtn.transform as RectTransform;
        nextGameBtn.transform.parent.gameObject.SetActive(true);
        nextBtnText.fontSize = 69;
        nextBtnIcon.GetComponent<LayoutElement>().preferredWidth = 17;
        nextBtnIcon.GetComponent<LayoutElement>().preferredHeight = 17;
        nextGameButtonTransform.sizeDelta = new Vector2(456, 160);
        nextGameBtn.transform.parent.GetComponent<RectTransform>().localPosition = new Vector2(0, -662);
        nextGameBtn.GetComponent<Image>().DOFade(1, 0.2f);

    }
    /// <summary>
    /// Opens SysaVoLuckDrawView on the window layer; this method itself does not close the
    /// clearance view.
    /// </summary>
    void onOpenChestBtnClicked()
    {
        WindowManagerV2.ShowView("SysaVoLuckDrawView", (int)WindowLayerV2.Window, false);
    }
    void onNextGameClicked()
    {
        Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
        ProcceedToNextGame();
    }

    /// <summary>
    /// Closes the current window first, then passes skipAdsShow to NextGameAction if one is set. It
    /// then stops the music and logs the start of level mNextGameGlobalIndex. Called directly, it
    /// plays no click sound.
    /// </summary>
    public void ProcceedToNextGame(bool skipAdsShow = false)
    {
        WindowManagerV2.CloseView();
        bool clickRatePage = PlayerPrefs.GetInt("HaveClickRatePage", 0) == 1;
        if (NextGameAction != null)
        {
            NextGameAction(skipAdsShow);
        }
        Singleton<SysaVoSoundPlayer>.Instance.StopBGM(true);
        CarPuzzlesBehaviorEventsHelper.LogStartLevelGame(
            GameSelection.GameName(),
            "clear_page",
            mNextGameGlobalIndex,
            "main_game",
            InstanceHolder.CoinManager.Coins
        );
        CarPuzzlesBehaviorEventsHelper.LogClickOpenChestPage(
            GameSelection.GameName(),
            "click_next_level",
            "main_game"
        );
    }

}
