/*
 * Shows the result screen after a daily puzzle is cleared. The caller fills the public fields
 * before Start runs. Start hides both buttons, sets the chest slider to the previous progress and
 * logs the finished game with the coins spent. A coroutine chain then raises the banner, animates
 * the slider up one step and, depending on whether progress reached 3, either plays the chest
 * sequence and reveals the open-chest button or reveals the next button. Next leads to
 * ProcceedToNextGame, which closes the view and hands control back through NextGameAction. Opening
 * the chest shows SysaVoLuckDrawView with its daily-puzzle flag set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System.Linq;
using SysaVo;
using ASqlite;
using ConnectGame;
using DoublePath;
using PlumberGame;
using PrePlumber;
using SlideCarGame;

public class DailyPuzzleClearanceView : WindowViewController
{
    [SerializeField] Button nextGameBtn;
    [SerializeField] Slider chestPogress;
    [SerializeField] Text pogressText;
    [SerializeField] DailyPuzzleClearanceViewNextBtn nextGameBtnContent;
    [SerializeField] Button openChestBtn;
    [SerializeField] RectTransform bannerAnimationObj;
    [SerializeField] Animator chestProgressAnimation;
    [SerializeField] Animator chestMoveToCenterAnimation;
    [SerializeField] Animator chestShakeAnimation;
    [SerializeField] Image nextBtnDisabaleImg;
    [SerializeField] Image openBtnDisabaleImg;
    [SerializeField] Image nextBtnShadowImg;

    private int m_RewardCoins;

    /// <summary>
    /// Treated as the completed count that includes this pass, from 0 to 3. It drives the slider,
    /// the label and the chest branch.
    /// </summary>
    public int CurGameProgress;
    public int GameGlobalIndex;

    /// <summary>
    /// Invoked by ProcceedToNextGame with its skipAdsShow flag, after this view has already been
    /// closed.
    /// </summary>
    public System.Action<bool> NextGameAction;
    public int HintsUsed;
    public int StartCoin;
    public string from;
    public string chestinfo;
    public GameSelectionController GameSelection;

    void Start()
    {
        // DOFade with zero duration sets the alpha at once, so the buttons and their overlay
        // images start invisible until their appear animation runs.
        nextGameBtn.GetComponent<Image>().DOFade(0f, 0f);
        openChestBtn.GetComponent<Image>().DOFade(0f, 0f);
        nextGameBtn.interactable = false;
        openChestBtn.interactable = false;
        nextBtnDisabaleImg.DOFade(0f, 0f);
        openBtnDisabaleImg.DOFade(0f, 0f);
        nextBtnShadowImg.DOFade(0f, 0f);
        chestPogress.interactable = false;

        nextGameBtnContent.isDailyPuzzle = true;
        nextGameBtnContent.CurProgress = CurGameProgress;
        // The slider starts one step behind. For example, progress 2 starts at 1/3 and
        // bannerAnimationUpAfterAnimation later animates it to 2/3.
        chestPogress.value = (CurGameProgress - 1) / 3f;
        nextGameBtn.interactable = true;
        nextGameBtn.GetComponent<Image>().raycastTarget = true;
        // The next button is made interactable here but kept inactive. showOpenChestAnimation
        // activates it only when the chest is not reached.
        nextGameBtn.gameObject.SetActive(false);

        StartCoroutine(bannerAnimationUpAfterAnimation());
        nextGameBtnContent.updatebuttontext();

        nextGameBtn.onClick.AddListener(onNextGameClicked);
        openChestBtn.onClick.AddListener(onOpenChestBtnClicked);
        Singleton<SysaVoSoundPlayer>.Instance.PlayBGM();

        // Coins spent during the game are the starting coins minus the current coins. For example,
        // 100 at the start and 80 now logs 20.
        int consumeCoins = StartCoin - InstanceHolder.CoinManager.Coins;
        CarPuzzlesBehaviorEventsHelper.LogDidFinishGame(GameSelection.GameName(), GameGlobalIndex, HintsUsed, "daily_puzzle", consumeCoins, InstanceHolder.CoinManager.Coins);
    }

    public override bool IsOpaque()
    {
        return false;
    }

    /// <summary>
    /// Waits 2 s, slides the banner up, shows the chest bar after 0.1 s, animates the slider after
    /// another 0.25 s, and starts the chest or next-button step 0.3 s after that.
    /// </summary>
    IEnumerator bannerAnimationUpAfterAnimation()
    {
        yield return new WaitForSeconds(2f);
        bannerAnimationObj.transform.DOLocalMove(new Vector2(0, 153), 0.2f);
        bannerAnimationObj.GetComponent<Animator>().SetTrigger("startAnimation");
        yield return new WaitForSeconds(0.1f);
        chestProgressAnimation.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.25f);
        chestPogress.DOValue(CurGameProgress / 3f, 0.45f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.3f);
        StartCoroutine(showOpenChestAnimation());
    }

    IEnumerator showOpenChestAnimation()
    {
        // Progress 3 gives 1 and runs the chest sequence, which never shows the next button.
        // Progress 1 or 2 gives a fraction below 1 and shows only the next button.
        if ((CurGameProgress / 3f) >= 1)
        {
            chestProgressAnimation.SetTrigger("IsSliderHighLightAnimation");
            yield return new WaitForSeconds(0.9f);
            chestProgressAnimation.gameObject.SetActive(false);
            chestMoveToCenterAnimation.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
            chestMoveToCenterAnimation.gameObject.SetActive(false);
            chestShakeAnimation.gameObject.SetActive(true);
            yield return new WaitForSeconds(1.2f);
            openChestBtn.gameObject.SetActive(true);
            StartCoroutine(openChestButtonPlayAppearAnimation(openChestBtn));
            Singleton<EventLogger>.Instance.LogEvent("open_chest", "chest_info", chestinfo);
            Singleton<EventLogger>.Instance.calEvent("get_hint", "unknown", "unknown", m_RewardCoins);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            nextGameBtn.gameObject.SetActive(true);
            StartCoroutine(openChestButtonPlayAppearAnimation(nextGameBtn));
        }
    }

    IEnumerator showNextButtonAnimation()
    {


        float nextBtnOriginY = -(Screen.height / 2) - 50;
        nextGameBtn.transform.parent.GetComponent<RectTransform>().localPosition = new Vector2(0, nextBtnOriginY);
        nextGameBtn.transform.parent.gameObject.SetActive(true);
        nextGameBtn.GetComponent<Image>().DOFade(1f, 0.2f);
        nextBtnDisabaleImg.DOFade(1f, 0.2f);
        nextBtnShadowImg.DOFade(1f, 0.2f);
        nextGameBtn.transform.parent.DOLocalMoveY(-550f, 0.2f).SetEase(Ease.OutQuart);

        yield return new WaitForSeconds(0.4f);
        Sequence sqe = DOTween.Sequence();
        sqe.Append(nextGameBtn.GetComponent<RectTransform>().DOScaleY(0, 0.3f))
                  .Insert(0, nextBtnShadowImg.GetComponent<RectTransform>().DOScaleY(0, 0.3f).OnComplete(delegate
                  {
                      nextGameBtnContent.updatebuttontext();
                      nextBtnDisabaleImg.gameObject.SetActive(false);
                  }))
                  .SetEase(Ease.OutBack);

        yield return new WaitForSeconds(0.1f);
        nextGameBtn.GetComponent<RectTransform>().DOScaleY(1f, 0.2f).SetEase(Ease.OutBack);
        nextBtnShadowImg.GetComponent<RectTransform>().DOScaleY(1f, 0.2f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.5f);
        nextGameBtn.interactable = true;
    }

    void Update()
    {
        // Rewrites the label every frame from CurGameProgress, so a later change to that field
        // shows up at once.
        pogressText.text = CurGameProgress.ToString() + "/3";
    }

    /// <summary>
    /// Parks the button's parent below the screen and slides it to -550 after 0.5 s. Screen.height
    /// / 2 is integer division, so a height of 1921 gives 960 and a start y of -1010.
    /// </summary>
    IEnumerator openChestButtonPlayAppearAnimation(Button btn)
    {
        float nextBtnOriginY = -(Screen.height / 2) - 50;
        btn.transform.parent.GetComponent<RectTransform>().localPosition = new Vector2(0, nextBtnOriginY);
        yield return new WaitForSeconds(0.5f);
        btn.transform.parent.gameObject.SetActive(true);
        btn.GetComponent<Image>().DOFade(1f, 0.2f);
        btn.interactable = true;
        btn.transform.parent.DOLocalMoveY(-550f, 0.2f).SetEase(Ease.OutQuart);
    }

    void onOpenChestBtnClicked()
    {
        var openChestPanel = WindowManagerV2.ShowView("SysaVoLuckDrawView", (int)WindowLayerV2.Window, false, true, true, 0).GetComponent<SysaVoLuckDrawView>();
        openChestPanel.gameObject.SetActive(true);
        openChestPanel.isDailyPuzzle = true;
    }

    /// <summary>
    /// Closes this view before invoking NextGameAction, so the callback runs with this window
    /// already gone. It then stops the BGM and logs the click.
    /// </summary>
    public void ProcceedToNextGame(bool skipAdsShow = false)
    {
        WindowManagerV2.CloseView();
        if (NextGameAction != null)
        {
            NextGameAction(skipAdsShow);
        }
        Singleton<SysaVoSoundPlayer>.Instance.StopBGM(true);
        CarPuzzlesBehaviorEventsHelper.LogClickOpenChestPage(GameSelection.GameName(), "click_next_level", "daily_puzzle");
    }

    void onNextGameClicked()
    {
        Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
        ProcceedToNextGame();
    }
}
