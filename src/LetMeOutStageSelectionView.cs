using System;
using System.Collections;
using System.Timers;
using DG.Tweening;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

public class LetMeOutStageSelectionView : MonoBehaviour
{
    public static Action<string> GotoMembershipViewAction;
    public static Action<string> GotoStoreViewAction;
    [SerializeField]
    private string StageItemViewName = "LetMeOutStageSelectionItem";
    LoopListView2 mStageListView;
    private bool mListAlreadyInit;
    private int chapterIndex;

    private int stageCount;
    private float stageViewHeight;
    private float stageItemHeight;

    private LetMeOutGameLockedAlert lockedAlert;
    [SerializeField] private Image lockAlertBg;
    [SerializeField] private GameObject m_ChapterLockedAlertPrefab;

    private LetMeOutWatchVideoProcessControl m_WatchVideoControl;

    private void Awake()
    {
        mStageListView = GetComponent<LoopListView2>();
        mCanvasGroup = GetComponent<CanvasGroup>();
    }

    public void FillStageList(int chapterIndex)
    {
        this.chapterIndex = chapterIndex;

        stageCount = GameSelection.ChapterStageCount(chapterIndex);
        if (!mListAlreadyInit)
        {
            mListAlreadyInit = true;
            mStageListView.InitListView(stageCount, OnGetItemByIndex);
        }
        else
        {
            mStageListView.SetListItemCount(stageCount, true);
            mStageListView.RefreshAllShownItem();
        }

        mRenderLockAlert();
    }

    private void mRenderLockAlert()
    {
        mAddLockAlertIfNeeded();
        if (lockedAlert != null)
        {
            var shouldLock = mShouldLockChapter();
            lockedAlert.gameObject.SetActive(shouldLock);
            if (shouldLock)
            {
                var chapterName = GameSelection.ChapterName(chapterIndex);
                var chapterUpperFirstName = MakeWordFirstCharUpper(chapterName);
                var preChapterName = GameSelection.ChapterName(chapterIndex - 1);
                var preChapterUpperFirstName = MakeWordFirstCharUpper(preChapterName);
                var preChapterSize = GameSelection.ChapterTotalGame(chapterIndex -1);
                var alertText = $"To try {chapterUpperFirstName} you must finish {preChapterSize} levels on {preChapterUpperFirstName}.";
                lockedAlert.FillAlert(alertText, GameSelection, LetMeOutGameLockedAlertType.ChapterLocked);
                var canUnlockByCoin = GameSelection.CanUnlockChapter(chapterIndex);
                if (!canUnlockByCoin)
                {
                    lockedAlert.HideCoinButton();
                }
                else
                {
                    lockedAlert.ShowCoinButton();
                }
            }
        }
    }

    private string MakeWordFirstCharUpper(string originString)
    {
        var upperFirstWords = originString[0].ToString().ToUpper();
        for (int i = 1; i < originString.Length; i++)
        {
            var current = originString[i].ToString().ToLower();
            if (" " == originString[i - 1].ToString())
            {
                current = originString[i].ToString().ToUpper();
            }

            upperFirstWords += current;
        }

        return upperFirstWords;
    }

    private void mAddLockAlertIfNeeded()
    {
        var shouldLock = mShouldLockChapter();
        lockAlertBg.gameObject.SetActive(shouldLock);
        GetComponent<ScrollRect>().vertical = !shouldLock;
        if (shouldLock && lockedAlert == null)
        {
            var alertObject = Instantiate(m_ChapterLockedAlertPrefab);
            alertObject.transform.SetParent(transform, false);
            lockedAlert = alertObject.GetComponent<LetMeOutGameLockedAlert>();
            m_WatchVideoControl = alertObject.GetComponent<LetMeOutWatchVideoProcessControl>();
            lockedAlert.BindActions(null, mWatchVideoForFreeTrial, UnlockChapterWithCoins, true);
        }
    }

    private bool mShouldLockChapter()
    {
        return !GameSelection.CanPlayGame(chapterIndex, 0, 0);
    }
    
    private void mWatchVideoForFreeTrial()
    {
        if (!m_WatchVideoControl.DuringVideoAds())
        {
            InstanceHolder.CommonSoundPlayer.PlayButtonClickSound();
        }

        m_WatchVideoControl.where = "free_trail";
        m_WatchVideoControl.WatchVideoCallback = unlockFreeTrial;
        m_WatchVideoControl.WatchVideo();
        var gameName = InstanceHolder.CoinManager.GetCoinGameTypeFromGameSelection(GameSelection).ToGameName();
        var chapterName = GameSelection.ChapterName(chapterIndex);
        CarPuzzlesBehaviorEventsHelper.LogClickUnlockChapterPage(gameName, chapterName, "free_trial");
        Singleton<EventLogger>.Instance.LogEvent("click_unlock_chapter_page", "action", $"{gameName}_{chapterName}_free_trial");
    }

    private void unlockFreeTrial(bool shouldUnlock)
    {
        if (shouldUnlock)
        {
            GameSelection.UnlockChapterPermanently(chapterIndex, true);
            mRenderLockAlert();
            mStageListView.GetShownItemByIndex(0).GetComponent<LetMeOutStageSelectionItem>()
                .AnimateFreeTrialStage();
            TaskEvent.TaskEventDispatcher.DidPlayVideo();
            CarPuzzlesBehaviorEventsHelper.LogGetFreeTrailReward(GameSelection.GameName(), GameSelection.ChapterName(chapterIndex), 0);
        }
    }
    
    private void mShowVIPView()
    {
        if (GotoMembershipViewAction != null)
        {
            GotoMembershipViewAction(GameSelection.GameName());
        }
        var gameName = InstanceHolder.CoinManager.GetCoinGameTypeFromGameSelection(GameSelection).ToGameName();
        var chapterName = GameSelection.ChapterName(chapterIndex);
        CarPuzzlesBehaviorEventsHelper.LogClickUnlockChapterPage(gameName, chapterName, "click_unlock_for_free");
        Singleton<EventLogger>.Instance.LogEvent("click_unlock_chapter_page", "action", $"{gameName}_{chapterName}_unlock_for_free");
    }

    private void UnlockChapterWithCoins(int price)
    {
        var gameName = InstanceHolder.CoinManager.GetCoinGameTypeFromGameSelection(GameSelection).ToGameName();
        var chapterName = GameSelection.ChapterName(chapterIndex);
        if (InstanceHolder.CoinManager.Coins >= price)
        {
            GameSelection.UnlockChapterPermanently(chapterIndex, false);
            InstanceHolder.CoinManager.DecreaseCoins(price);
            CarPuzzlesBehaviorEventsHelper.LogUnlockChapterPageResultByCoins(gameName, chapterName, "success", price);
            Singleton<EventLogger>.Instance.LogEvent("unlock_chapter_result_by_coins", "result", $"{gameName}_{chapterName}_{price}");
        }
        else
        {
            if (GotoStoreViewAction != null)
            {
                GotoStoreViewAction(gameName);
            }
            CarPuzzlesBehaviorEventsHelper.LogUnlockChapterPageResultByCoins(gameName, chapterName, "no_enough_coins", 0);
            Singleton<EventLogger>.Instance.LogEvent("unlock_chapter_result_by_coins", "result", $"{gameName}_{chapterName}_no_enough_coins");
        }
        CarPuzzlesBehaviorEventsHelper.LogClickUnlockChapterPage(gameName, chapterName, "click_coins");
        Singleton<EventLogger>.Instance.LogEvent("click_unlock_chapter_page", "action", $"{gameName}_{chapterName}_coins");
    }

    private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        if (index < 0 || index >= stageCount)
        {
            return null;
        }
        
        LoopListViewItem2 item = listView.NewListViewItem(StageItemViewName);
        LetMeOutStageSelectionItem itemScript = item.GetComponent<LetMeOutStageSelectionItem>();

        GameCompleteState state = GameSelection.StageState(chapterIndex, index);
        int finishedGames = GameSelection.StageFinishedGames(chapterIndex, index);
        int totalGames = GameSelection.StageGameCount(chapterIndex, index);
        
        itemScript.GameSelection = GameSelection;
        itemScript.RenderStageItem(chapterIndex, index, state, finishedGames, totalGames);
        return item;
    }

    private CanvasGroup mCanvasGroup;
    
    public IEnumerator PlayAppearAnimation()
    {
        mCanvasGroup.alpha = 0;
        yield return null;   
        mCanvasGroup.alpha = 1;
        
        
        int targetStage = GameSelection.LatestPlayedStageIndex(chapterIndex);
        if (GameSelection.IsFreeTrialStage(chapterIndex, targetStage))
        {
            
        }
        
        mStageListView.MovePanelToItemIndex(targetStage, 0);
        
        int index = 0;
        for (int i = 0; i < stageCount; i++)
        {
            LoopListViewItem2 item = mStageListView.GetShownItemByIndex(i);
            if (item == null || !item.gameObject.activeSelf)
                continue;

            LetMeOutStageSelectionItem itemScript = item.GetComponent<LetMeOutStageSelectionItem>();
            
            StartCoroutine(PlaySpringEffect(index, itemScript));
            index++;
        }
    }
    
    public void MoveToStage(int stage)
    {
        mStageListView.MovePanelToItemIndex(stage, 0);
    }
    
    public GameSelectionController GameSelection;
    
    private IEnumerator PlaySpringEffect(int shownIndex, LetMeOutStageSelectionItem item)
    {
        var delay = shownIndex == 0 ? 0 : (shownIndex + 1) * 2 / 60f;
        item.gameObject.SetActive(false);
        yield return new WaitForSeconds(delay);
        item.gameObject.SetActive(true);
        item.PlaySpringEffect();
    }
}
