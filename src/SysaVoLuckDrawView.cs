/*
 * Runs the lucky-draw reward screen. Awake starts a DOTween sequence that scrolls the reward strip
 * to a fixed stop. After 3.7 seconds the item shown at index 3 is copied, enlarged and announced
 * while the strip fades out, and the video and close buttons then fade in on a timed schedule.
 * Closing pays the drawn coins once, while the video button hands off to the watch-video control,
 * whose callback pays double on success or the base amount otherwise. Either path closes this
 * window and tells the daily-puzzle or normal clearance view to continue.
 */
using DG.Tweening;
using SysaVo;
using SuperScrollView;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SysaVoLuckDrawView : MonoBehaviour
{
    [SerializeField] private RectTransform mContent;
    [SerializeField] private UnityEngine.UI.Button mCloseBtn;
    [SerializeField] private UnityEngine.UI.Button m_PlayVideoButton;
    [SerializeField] private UnityEngine.UI.Image m_PlayVideoButtonShadow;
    [SerializeField] private UnityEngine.UI.Image m_PlayVideoButtonBrightenImg;
    [SerializeField] private CanvasGroup luckDrawScrollViewRoot;
    [SerializeField] private UnityEngine.UI.Image bannerImg;
    [SerializeField] private UnityEngine.UI.Image m_Cover;

    [SerializeField] private GameObject coinsPartical;
    [SerializeField] private LetMeOutWatchVideoProcessControl m_WatchVideoControl;

    /// <summary>
    /// The enlarged copy; its ListItem model supplies the coin amount paid by both the close and
    /// the video handlers, so those handlers depend on getRewardAnimation having run.
    /// </summary>
    private GameObject getRewardObj;
    LoopListViewItem2 getRewardItem;

    private Sequence Sequence;

    public LoopListView2 mLoopListView;
    /// <summary>
    /// Chooses which clearance view, found by object name, the close and video handlers tell to
    /// continue.
    /// </summary>
    public bool isDailyPuzzle = false;

    /// <summary>
    /// The coroutine runs synchronously up to its first wait, so the tweens are added to the
    /// sequence here in Awake and the strip starts moving before Start.
    /// </summary>
    private void Awake() {
        Sequence = DOTween.Sequence();
        Sequence.Play();
        StartCoroutine(LuckDrawAnimation());
    }

    void Start()
    {
        StartCoroutine(ShowAppearAnimation());

        // Zero-duration fades make the buttons and banner transparent at once so later fades can
        // reveal them; close stays disabled until LuckDrawAimationDidEnd enables it.
        mCloseBtn.interactable = false;
        mCloseBtn.GetComponent<Image>().DOFade(0.0f, 0f);
        m_PlayVideoButton.GetComponent<Image>().DOFade(0.0f, 0f);
        m_PlayVideoButtonShadow.DOFade(0f, 0f);
        bannerImg.DOFade(0f, 0f);
        bannerImg.transform.GetChild(0).GetComponent<Image>().DOFade(0f, 0f);

        // The item count comes from DataSourceMgr, and OnGetItemByIndex builds each item the list
        // asks for.
        mLoopListView.InitListView(DataSourceMgr.Get.TotalItemCount, OnGetItemByIndex);

        m_PlayVideoButton.onClick.AddListener(onPlayVideoClicked);
        mCloseBtn.onClick.AddListener(onClickCloseBtn);
    }

    public IEnumerator LuckDrawAnimation() {

        // Timeline: 3 s ease-out to x=5280, then 0.5 s back to 5114, ending at 3.5 s; the 3.7 s
        // wait leaves 0.2 s of rest before the reward is read from the strip.
        Sequence.Insert(0, mContent.DOLocalMoveX(5280f, 3f).SetEase(Ease.OutQuad));
        Sequence.Append(mContent.DOLocalMoveX(5114f, 0.5f).SetEase(Ease.OutCubic));

        yield return new WaitForSeconds(3.7f);
        // Both coroutines start together: reward pop at 3.7 s, video button at 4.7 s, close button
        // at 5.7 s, brighten effect at 5.9 s.
        StartCoroutine(getRewardAnimation());
        StartCoroutine(LuckDrawAimationDidEnd());
    }

    IEnumerator videoButtonPlayAppearAnimation() {
        // Half the screen height plus 150 below center, e.g. -960 - 150 = -1110 on a 1920-high
        // screen; the button then slides up to -500 over 0.2 s.
        float videoBtnOriginY = -Screen.height/2 - 150;
        m_PlayVideoButton.transform.parent.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.01f);
        m_PlayVideoButton.transform.parent.GetComponent<RectTransform>().localPosition = new Vector2(0, videoBtnOriginY);
        m_PlayVideoButton.GetComponent<Image>().DOFade(1.0f, 0.2f);
        m_PlayVideoButtonShadow.DOFade(1f, 0.2f);
        m_PlayVideoButton.transform.parent.DOLocalMoveY(-500, 0.2f).SetEase(Ease.InSine);

    }

    IEnumerator ShowAppearAnimation() {
        // The cover is forced fully opaque, moved above its siblings on the next frame, then faded
        // out over 0.25 s to reveal the screen.
        m_Cover.color = new Color(m_Cover.color.r, m_Cover.color.g, m_Cover.color.b, 1);
        yield return null;
        m_Cover.transform.SetAsLastSibling();
        m_Cover.DOFade(0f, 0.25f);
    }

    IEnumerator LuckDrawAimationDidEnd() {

        yield return new WaitForSeconds(1f);
        StartCoroutine(videoButtonPlayAppearAnimation());

        yield return new WaitForSeconds(1f);
        mCloseBtn.GetComponent<Image>().DOFade(1f, 0.2f);
        mCloseBtn.interactable = true;

        yield return new WaitForSeconds(0.2f);

        // The brighten material is assigned before the SysaVoBrightenEffect component is enabled.
        Material brightenMat = Resources.Load("Material/ChangeBrighness") as Material;
        m_PlayVideoButtonBrightenImg.material = brightenMat;
        m_PlayVideoButtonBrightenImg.GetComponent<SysaVoBrightenEffect>().enabled = true;
    }

    IEnumerator getRewardAnimation() {
        // The item shown at index 3 of the strip is taken as the drawn reward and cloned under
        // this object's third child.
        getRewardItem = mLoopListView.GetShownItemByIndex(3);
        getRewardObj = Instantiate(getRewardItem.gameObject, gameObject.transform.GetChild(2));

        getRewardObj.GetComponentInChildren<Text>().color = new Color(255,255,255,255);
        getRewardObj.transform.GetChild(2).gameObject.SetActive(false);
        getRewardObj.transform.GetChild(3).gameObject.SetActive(false);

        // The copy gets the source item's model, so its own ListItem holds the amount read at
        // payout.
        getRewardObj.GetComponent<ListItem>().Init(getRewardItem.GetComponent<ListItem>().mRewardModel);

        yield return new WaitForSeconds(0.1f);
        luckDrawScrollViewRoot.DOFade(0f, 0.2f); //fade away LuckDraw Page
        RectTransform getRewardTransform = getRewardObj.GetComponent<RectTransform>();
        // Re-anchored with a centered pivot so the copy sits at (0, 75) from the middle,
        // independent of the strip layout.
        getRewardTransform.anchoredPosition = new Vector2(0, 75f);
        getRewardTransform.pivot = new Vector2(0.5f, 0.5f);
        getRewardTransform.anchorMax = new Vector2(0.5f, 0.5f);
        getRewardTransform.anchorMin = new Vector2(0.5f, 0.5f);

        Singleton<SysaVoSoundPlayer>.Instance.PlayLuckDrawGetCoinRewardSound();
        // Scale steps: 0.9 over 0.1 s (then the banner and its first child fade in), then 1.8,
        // 1.65 and 1.7, ending 0.52 s after start; particles turn on 0.2 s in.
        Sequence rewardCoinsAni = DOTween.Sequence();
        rewardCoinsAni.Append(getRewardTransform.DOScale(0.9f, 0.1f)
                    .OnComplete(
                        delegate {
                            bannerImg.DOFade(1f, 0.2f);
                            bannerImg.transform.GetChild(0).GetComponent<Image>().DOFade(1f, 0.2f);
                        })
                    ) //Animation
                    .Append(getRewardTransform.DOScale(Vector3.one * 1.8f, 0.16f)) //sharkCoin
                    .Append(getRewardTransform.DOScale(Vector3.one * 1.65f, 0.16f)) //spinkCoin
                    .Append(getRewardTransform.DOScale(Vector3.one * 1.7f, 0.10f)); //Last Animation

        yield return new WaitForSeconds(0.2f);
        coinsPartical.SetActive(true);
    }

    private void onClickCloseBtn()
    {
        Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();

        // This window closes and the clearance view continues before
        // clickCloseBtnAfterFlyCoinsAnimation reads the top view.
        WindowManagerV2.CloseView((int)WindowLayerV2.Window);
        if (isDailyPuzzle) {
            DailyPuzzleClearanceView dailyPuzzleClearanceView = GameObject.Find("SlideCarGameDailyPuzzleClearanceView").GetComponent<DailyPuzzleClearanceView>();
            dailyPuzzleClearanceView.ProcceedToNextGame(false);
        }
        else {
            SlideCarGameClearance slideCarGameClearance = GameObject.Find("SlideCarGameClearanceView").GetComponent<SlideCarGameClearance>();
            slideCarGameClearance.ProcceedToNextGame(false);
        }

        clickCloseBtnAfterFlyCoinsAnimation();
    }

    private void clickCloseBtnAfterFlyCoinsAnimation() {
        // Coins are added only when the top window has a CoinIconView: auto updates pause, the
        // balance rises by the drawn amount, and after 0.03 s the view animates to the new total
        // and resumes auto updates.
        WindowViewInfo viewInfo = WindowManagerV2.GetTopView((int)WindowLayerV2.Window);
        CoinIconView coinView = viewInfo.View.GetComponentInChildren<CoinIconView>();
        if (coinView != null) {
            coinView.ShouldUpdateCoinValueAuto = false;
            InstanceHolder.CoinManager.IncreaseCoins(getRewardObj.GetComponent<ListItem>().mRewardModel.RewardCoins, "get_luckdraw_reward");
            InstanceHolder.CoinManager.DidGotReward();
            MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(delegate {
                coinView.IncreaseCoinValueWithAnimation(InstanceHolder.CoinManager.Coins);
                coinView.ShouldUpdateCoinValueAuto = true;
            }, 0.03f);
        }
    }

    private void onPlayVideoClicked()
    {
        // The click sound is skipped while a video ad is in progress.
        if (!m_WatchVideoControl.DuringVideoAds()) {
            Singleton<SysaVoSoundPlayer>.Instance.PlayButtonClickSound();
        }
        m_WatchVideoControl.where = "double_reward";
        m_WatchVideoControl.WatchVideoCallback = handleWatchVideo;
        m_WatchVideoControl.WatchVideo();
        // Close becomes usable right after the video request; handleWatchVideo disables it again
        // when the result arrives.
        mCloseBtn.interactable = true;
    }

    /// <summary>
    /// On success the payout is twice the drawn amount under "double_reward", e.g. 50 drawn pays
    /// 100. Otherwise the base amount is paid and the coin view updates at once, without the 0.03 s
    /// delay.
    /// </summary>
    private void handleWatchVideo(bool success)
    {
        mCloseBtn.interactable = false;
        WindowManagerV2.CloseView((int)WindowLayerV2.Window);
        if (isDailyPuzzle) {
            DailyPuzzleClearanceView dailyPuzzleClearanceView = GameObject.Find("SlideCarGameDailyPuzzleClearanceView").GetComponent<DailyPuzzleClearanceView>();
            dailyPuzzleClearanceView.ProcceedToNextGame(success);
        }
        else {
            SlideCarGameClearance slideCarGameClearance = GameObject.Find("SlideCarGameClearanceView").GetComponent<SlideCarGameClearance>();
            slideCarGameClearance.ProcceedToNextGame(success);
        }

        WindowViewInfo viewInfo = WindowManagerV2.GetTopView((int)WindowLayerV2.Window);
        CoinIconView coinView = viewInfo.View.GetComponentInChildren<CoinIconView>();
        if (success) {
            if (coinView != null) {
                coinView.ShouldUpdateCoinValueAuto = false;
                InstanceHolder.CoinManager.IncreaseCoins(getRewardObj.GetComponent<ListItem>().mRewardModel.RewardCoins*2, "double_reward");
                InstanceHolder.CoinManager.DidGotReward();
                MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(delegate {
                    coinView.IncreaseCoinValueWithAnimation(InstanceHolder.CoinManager.Coins);
                    coinView.ShouldUpdateCoinValueAuto = true;
                }, 0.03f);
            }
        } else {
            if (coinView != null) {
                coinView.ShouldUpdateCoinValueAuto = false;
                InstanceHolder.CoinManager.IncreaseCoins(getRewardObj.GetComponent<ListItem>().mRewardModel.RewardCoins, "get_luckdraw_reward");
                InstanceHolder.CoinManager.DidGotReward();
                coinView.IncreaseCoinValueWithAnimation(InstanceHolder.CoinManager.Coins);
                coinView.ShouldUpdateCoinValueAuto = true;
            }
        }
    }

    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        // Returns null outside the index range or when no data exists for the index, so the list
        // gets no item there.
        if (index < 0 || index > DataSourceMgr.Get.TotalItemCount)
        {
            return null;
        }
        LuckDrawRewardCoinsModel itemData = DataSourceMgr.Get.GetItemDataByIndex(index);
        if (itemData == null)
        {
            return null;
        }
        LoopListViewItem2 item = listView.NewListViewItem("ItemPrefab");
        ListItem itemScript = item.GetComponent<ListItem>();
        // Init runs only the first time a given item object is returned; SetItemData then sets
        // this index's data on every call.
        if (item.IsInitHandlerCalled == false)
        {
            item.IsInitHandlerCalled = true;
            itemScript.Init(itemData);
        }
        itemScript.SetItemData(itemData, index);
        return item;
    }

}
