/*
 * Drives a horizontally paged chapter list. Each page is a stage-selection view built on demand by
 * the list's item callback, and a header above it (chapter name, finished/total progress, badge,
 * previous/next buttons) follows whichever page the list has snapped nearest to. Awake wires the
 * button listeners, the list's drag and snap callbacks and a back-to-chapter notification. Start
 * reads the chapter count and last played chapter from GameSelection, initializes the list on that
 * chapter and subscribes to finish and unlock events. Button clicks and drags both go through
 * snapToChapter, and chapterIndex is shared state that is reset from the list's nearest item
 * whenever the header refreshes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using SuperScrollView;
using System;
using System.Collections.Generic;

public class LetMeOutChapterSelectionView : MonoBehaviour
{
    [SerializeField]
    private LoopListView2 chapterListView;

    [SerializeField]
    private Button backButton;
    [SerializeField]
    private Button previousChapterButton;
    [SerializeField]
    private Button nextChapterButton;
    [SerializeField]
    private Image currentChapterBadge;

    /// <summary>
    /// Looked up by child name in Awake and hidden by updateLayoutForSingleChapter when there is
    /// only one chapter.
    /// </summary>
    private GameObject chapterNavigation;

    [SerializeField]
    private Text currentChapterName;

    [SerializeField]
    private Text currentChapterProgress;

    [SerializeField]
    private string StageSelectionViewName = "LetMeOutSelectStageView";

    [SerializeField]
    private CanvasGroup m_StageCanvasGroup;

    [SerializeField]
    private Vector2 m_StageSelectionViewTopOffset = Vector2.zero;

    // swipe to move to next chapter, this is the left moving distance
    private float m_PagingLimitOffset = 10;

    /// <summary>
    /// Stays -1 until the first snapToChapter call; ChapterEndDrag compares it with the list's
    /// nearest item to decide whether to play the slide sound.
    /// </summary>
    private int m_SnapingPageIndex = -1;


    private GameObject backGroundBg;
    private int chapterIndex;
    private int chapterCount;

    /// <summary>
    /// Holds the pointer position from the previous drag callback, so the paging threshold applies
    /// to movement per callback, not to the whole drag.
    /// </summary>
    private Vector2 m_LastPosition;

    public GameSelectionController GameSelection;
    public string from = "clicl_level_page_return";

    private SpriteState spriteState;
    private int chapter;
    private int stage;

    // Use this for initialization
    void Awake()
    {
        bindButtonsAction();
        // The list callbacks are assigned here, so they are in place before Start initializes the
        // list.
        chapterListView.mOnSnapNearestChanged = OnSnapNearestChanged;
        chapterListView.mOnBeginDragAction = ChapterBeginDrag;
        chapterListView.mOnDragingAction = ChapterDrag;
        chapterListView.mOnEndDragAction = ChapterEndDrag;
        GiftNotificationCenter.Instance.AddNotification(this, GameSelectionNotificationConst.BackToChapterSelection, BackToChapterSelection);

        // Transform.Find without a slash searches direct children only; if no child has this name,
        // reading .gameObject on the null result throws.
        chapterNavigation = transform.Find("ChapterNavigation").gameObject;
    }


    void Start()
    {
        CoinIconView.PlaceCoinIconInView(transform, string.Format("click_{0}_chapter_add_coins", GameSelection.GameName()), GameSelection.ConfigObject().CoinIconBackgroundSprite);

        // chapterCount must be set before updateLayoutForSingleChapter and InitListView, which
        // both read it.
        chapterCount = GameSelection.ChapterCount();
        chapterIndex = GameSelection.LatestPlayedChapterIndex();
        int stage = GameSelection.LatestPlayedStageIndex(chapterIndex);

        updateLayoutForSingleChapter();

        LoopListViewInitParam param = new LoopListViewInitParam();
        // The threshold is set to int.MaxValue, and the damping rate to 0.15, the same rate the
        // previous/next buttons restore before they snap.
        param.mSnapVecThreshold = int.MaxValue;
        param.mSmoothDumpRate = 0.15f;
        chapterListView.InitListView(chapterCount, OnGetItemByIndex, param);
        // Opens on the latest played chapter at offset 0, so the first visible page is that
        // chapter rather than item 0.
        chapterListView.MovePanelToItemIndex(chapterIndex, 0);

        GameSelection.GameFinishHandler += handleGameFinish;
        GameSelection.GameUnlockHandler += handleGameUnlock;

        ChangeBgAndBackBtnImage();
        // The header is filled by a coroutine that reads CurSnapNearestItemIndex only after a
        // frame has passed since MovePanelToItemIndex.
        StartCoroutine(ConfigGameUI());

        StartCoroutine(PlayAppearAnimation());
        CarPuzzlesBehaviorEventsHelper.LogShowStagePage(from, GameSelection.GameName());
    }

    private void updateLayoutForSingleChapter()
    {
        // With one chapter, the navigation bar is hidden and the list is stretched across the
        // design width, with a top inset scaled to the design height; for example, with a design
        // height of 1472 the top offset is -139 * (1472 / 736) = -278.
        if (chapterCount == 1)
        {
            chapterNavigation.SetActive(false);
            RectTransform rect = chapterListView.GetComponent<RectTransform>();
            Vector2 resolution = WindowManagerV2.GetDesignResolution();
            rect.offsetMax = new Vector2(resolution.x / 2, -139 * (resolution.y / 736));
            rect.offsetMin = new Vector2(-resolution.x / 2, 0);
        }
    }

    void OnDestroy()
    {
        // Removing a delegate that is not subscribed is a no-op for C# events, so this is harmless
        // after onBackClicked has already unsubscribed.
        GameSelection.GameFinishHandler -= handleGameFinish;
        GameSelection.GameUnlockHandler -= handleGameUnlock;
        GiftNotificationCenter.Instance.RemoveNotification(this, GameSelectionNotificationConst.BackToChapterSelection);
    }

    private void ChangeBgAndBackBtnImage()
    {
        // The background is instantiated only once, and SetAsFirstSibling puts it first in the
        // hierarchy so the UI draws it behind the other children.
        if (backGroundBg == null)
        {
            backGroundBg = GameObject.Instantiate(GameSelection.ConfigObject().ChapterSelectionViewBg, transform);
            backGroundBg.transform.SetAsFirstSibling();
        }
        nextChapterButton.GetComponent<Image>().sprite = GameSelection.ConfigObject().NextChapterButtonSprite;
        previousChapterButton.GetComponent<Image>().sprite = GameSelection.ConfigObject().PreviousChapterButtonSprite;
        backButton.GetComponent<Image>().sprite = GameSelection.ConfigObject().ChapterSelectionViewBackBttonSprite;
        // Only pressedSprite is set on the reused spriteState field, so the other transition
        // sprites keep their default values.
        spriteState.pressedSprite = GameSelection.ConfigObject().ChapterSelectionViewBackBttonPressedSprite;
        backButton.spriteState = spriteState;
    }

    private void bindButtonsAction()
    {

        backButton.onClick.AddListener(onBackClicked);
        previousChapterButton.onClick.AddListener(onPreviousClicked);
        nextChapterButton.onClick.AddListener(onNextClicked);
    }

    private void handleGameFinish(int chapter, int stage, int game)
    {
        // If the finished game belongs to a chapter other than the one in the header, the list
        // first jumps to the latest played chapter; both branches then refresh the header and
        // redraw the page of the finished game's chapter.
        if (chapterIndex != chapter)
        {
            chapterListView.MovePanelToItemIndex(GameSelection.LatestPlayedChapterIndex(), 0);
            updateChapterNavigation();

            chapterListView.RefreshItemByItemIndex(chapter);
        }
        else
        {
            updateChapterNavigation();

            chapterListView.RefreshItemByItemIndex(chapter);
        }
    }

    private void handleGameUnlock()
    {
        // Unlocks can change several pages, so every page currently shown is redrawn.
        chapterListView.RefreshAllShownItem();
    }

    private void onBackClicked()
    {
        // Unsubscribes before closing, so finish and unlock events no longer reach this view.
        GameSelection.GameFinishHandler -= handleGameFinish;
        GameSelection.GameUnlockHandler -= handleGameUnlock;

        InstanceHolder.CommonSoundPlayer.PlayButtonClickSound();
        WindowManagerV2.CloseView(WindowManagerV2.WindowType.Letmeout_StageSelection_Page);
        GiftNotificationCenter.Instance.PostNotification(GameSelectionNotificationConst.BackToHome, null);
        CarPuzzlesBehaviorEventsHelper.LogBackToHome("click_stage_page_return", GameSelection.GameName(), "unknown");
        CarPuzzlesBehaviorEventsHelper.LogClickStagePage(GameSelection.GameName(), "click_stage_page_return");
    }

    private void onPreviousClicked()
    {
        // Drags lower the damping to 0.1, so the button path restores 0.15 before snapping.
        chapterListView.mSmoothDumpRate = 0.15f;
        int index = chapterListView.CurSnapNearestItemIndex;
        InstanceHolder.CommonSoundPlayer.PlayStageSlideSound();
        snapToChapter(index - 1);
        // The first stage of the target chapter is checked even when snapToChapter has ignored an
        // out-of-range index.
        if (GameSelection.StageState(index - 1, 0) == GameCompleteState.future_play)
        {
            CarPuzzlesBehaviorEventsHelper.LogShowStageUnlockVIP(GameSelection.GameName(), "click_previoud_chapter", 0, index - 1);
        }
    }

    private void onNextClicked()
    {
        chapterListView.mSmoothDumpRate = 0.15f;
        int index = chapterListView.CurSnapNearestItemIndex;
        InstanceHolder.CommonSoundPlayer.PlayStageSlideSound();
        snapToChapter(index + 1);
        CarPuzzlesBehaviorEventsHelper.LogShowStageUnlockVIP(GameSelection.GameName(), "click_next_chapter", 0, index);
        if (GameSelection.StageState(index + 1, 0) == GameCompleteState.future_play)
        {
            CarPuzzlesBehaviorEventsHelper.LogShowStageUnlockVIP(GameSelection.GameName(), "click_next_chapter", 0, index + 1);
        }
    }

    private void snapToChapter(int index)
    {
        // Out-of-range targets are ignored and m_SnapingPageIndex is left unchanged; for example,
        // with 5 chapters, index 5 or -1 does nothing.
        if (index < 0 || index >= chapterListView.ItemTotalCount)
        {
            return;
        }
        chapterListView.SetSnapTargetItemIndex(index);
        m_SnapingPageIndex = index;
    }

    // Gesture section
    private void ChapterBeginDrag()
    {
        if (chapterListView.mPointerEventData != null)
        {
            m_LastPosition = chapterListView.mPointerEventData.position;
        }
    }

    private void ChapterDrag()
    {
        if (chapterListView.mPointerEventData != null)
        {
            // m_LastPosition is refreshed at the end of each call, so this is the movement since
            // the previous callback. For example, a 12-pixel move to the left gives |-12| >= 10,
            // so the target becomes nearest + 1, and a rightward move targets nearest - 1.
            Vector2 movingDistance = chapterListView.mPointerEventData.position - m_LastPosition;
            if (Mathf.Abs(movingDistance.x) >= m_PagingLimitOffset)
            {
                int targetIndex = chapterListView.CurSnapNearestItemIndex;
                if (movingDistance.x > 0)
                {
                    --targetIndex;
                }
                else
                {
                    ++targetIndex;
                }
                // Drag-triggered snaps use a lower damping rate (0.1) than button snaps (0.15).
                chapterListView.mSmoothDumpRate = 0.1f;
                snapToChapter(targetIndex);
            }
            m_LastPosition = chapterListView.mPointerEventData.position;
        }
    }

    private void ChapterEndDrag()
    {
        // The sound plays when the last requested target differs from the page the list currently
        // sits nearest to.
        if (m_SnapingPageIndex != chapterListView.CurSnapNearestItemIndex)
        {
            // after dragging, the snaping page index had changed
            InstanceHolder.CommonSoundPlayer.PlayStageSlideSound();
        }
    }


    // chapter handling section
    private void updateChapterNavigation()
    {
        // chapterIndex is reset from the list here, so it always matches the page the header
        // describes.
        chapterIndex = chapterListView.CurSnapNearestItemIndex;
        currentChapterName.text = GameSelection.ChapterName(chapterIndex);

        int totalGames = GameSelection.ChapterTotalGame(chapterIndex);
        // The finished count is capped at the total; for example, 12 finished of 10 shows "10/10".
        int finishedGames = Math.Min(GameSelection.ChapterFinishedGame(chapterIndex), totalGames);
        currentChapterProgress.text = string.Format("{0}/{1}", finishedGames, totalGames);
        // Previous is hidden on the first chapter and next on the last, so with a single chapter
        // both are hidden.
        previousChapterButton.gameObject.SetActive(chapterIndex != 0);
        nextChapterButton.gameObject.SetActive(chapterIndex != chapterCount - 1);
        currentChapterBadge.sprite = GameSelection.ConfigObject().ChapterBadge(chapterIndex);

        // Runs on every header refresh, so a locked chapter logs again each time the list snaps to
        // it.
        LogChapterLockViewAppearEvent(chapterIndex);
    }

    private void LogChapterLockViewAppearEvent(int index)
    {        
        // A chapter counts as locked when its first game (stage 0, game 0) cannot be played; the
        // event is then logged both through the helper and through EventLogger, with
        // "gameName_chapterName" as the value.
        if(GameSelection.CanPlayGame(index,0,0) == false)
        {
            string chapterName = GameSelection.ChapterName(index);
            string gameName = InstanceHolder.CoinManager.GetCoinGameTypeFromGameSelection(GameSelection).ToGameName();
            CarPuzzlesBehaviorEventsHelper.LogShowUnlockChapterPage(gameName, chapterName);
            Singleton<EventLogger>.Instance.LogEvent("show_unlock_chapter_page", "from", 
                string.Format("{0}_{1}", gameName, chapterName), null);
        }            
    }


    private IEnumerator ConfigGameUI()
    {
        // The header widgets are blanked and hidden first, so nothing stale shows during the frame
        // before the list position is read.
        currentChapterName.text = string.Empty;
        currentChapterProgress.text = string.Empty;
        previousChapterButton.gameObject.SetActive(false);
        nextChapterButton.gameObject.SetActive(false);
        currentChapterBadge.gameObject.SetActive(false);
        yield return null;
        // Sets the same header values as updateChapterNavigation but without the locked-chapter
        // log; the badge is filled and shown one frame later.
        chapterIndex = chapterListView.CurSnapNearestItemIndex;        

        currentChapterName.text = GameSelection.ChapterName(chapterIndex);

        int totalGames = GameSelection.ChapterTotalGame(chapterIndex);
        int finishedGames = Math.Min(GameSelection.ChapterFinishedGame(chapterIndex), totalGames);
        currentChapterProgress.text = string.Format("{0}/{1}", finishedGames, totalGames);
        previousChapterButton.gameObject.SetActive(chapterIndex != 0);
        nextChapterButton.gameObject.SetActive(chapterIndex != chapterCount - 1);
        yield return null;
        currentChapterBadge.sprite = GameSelection.ConfigObject().ChapterBadge(chapterIndex);
        currentChapterBadge.gameObject.SetActive(true);
    }

    private void OnSnapNearestChanged(LoopListView2 listView, LoopListViewItem2 item)
    {
        updateChapterNavigation();
    }

    LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        // Returns null for any index outside 0..9, independent of chapterCount.
        if (index < 0 || index >= 10)
        {
            return null;
        }
        // Pages are taken from the list's prefab pool under the name in StageSelectionViewName.
        LoopListViewItem2 item = listView.NewListViewItem(StageSelectionViewName);

        bool isSingleChapter = GameSelection.ChapterCount() == 1;

        // Page height is the window height minus offset.x when there is a single chapter, or minus
        // offset.y otherwise. For example, a window 1334 high with offset (100, 240) and several
        // chapters gives 1094, and StartPosOffset becomes -547.
        float windowHeight = WindowManagerV2.GetWindow(WindowManagerV2.WindowType.Letmeout_StageSelection_Page, true, 0).GetComponent<RectTransform>().sizeDelta.y - (isSingleChapter ? 
            m_StageSelectionViewTopOffset.x : m_StageSelectionViewTopOffset.y);

        item.StartPosOffset = -windowHeight / 2;
        item.GetComponent<RectTransform>().sizeDelta = new Vector2(WindowManagerV2.GetWindow(WindowManagerV2.WindowType.Letmeout_StageSelection_Page, true, 0).GetComponent<RectTransform>().sizeDelta.x, windowHeight);
        LetMeOutStageSelectionView stageSelectionView = item.GetComponent<LetMeOutStageSelectionView>();

        stageSelectionView.GameSelection = GameSelection;
        // GameSelection is assigned before FillStageList because the page uses it to build its
        // stages.
        stageSelectionView.FillStageList(index);

        return item;
    }


    // when game over, back to chapter page again
    private void BackToChapterSelection(string notificationName, Dictionary<string, object> parameter)
    {
        // Each posted notification replays the appear animation for the chapter in chapterIndex.
        StartCoroutine(PlayAppearAnimation());
    }



    private IEnumerator PlayAppearAnimation()
    {
        // The stage canvas is hidden for one frame and then shown; the page animation plays only
        // if the page for chapterIndex is among the shown items and active, otherwise the
        // coroutine ends after restoring alpha.
        m_StageCanvasGroup.alpha = 0;
        yield return null;
        m_StageCanvasGroup.alpha = 1;
        LoopListViewItem2 item = chapterListView.GetShownItemByIndex(chapterIndex);
        if (item == null || item.gameObject.activeSelf == false)
        {
            yield break;
        }
        LetMeOutStageSelectionView itemScript = item.GetComponent<LetMeOutStageSelectionView>();
        yield return itemScript.PlayAppearAnimation();
    }

    public void MoveToMinPlayableStage()
    {
        GameSelectionInfo info = GameSelection.MinPlayableButNotPlayedGame();
        // The list jumps to the target chapter first, and MoveToStage waits two frames before
        // looking the page up; if the page is not shown by then, no stage scroll happens.
        chapterListView.MovePanelToItemIndex(info.Chapter, 0);
        StartCoroutine(MoveToStage(info.Chapter, info.Stage));
    }

    private IEnumerator MoveToStage(int chapter, int stage)
    {
        yield return null;
        yield return null;
        LoopListViewItem2 item = chapterListView.GetShownItemByIndex(chapter);
        if (item != null)
        {
            LetMeOutStageSelectionView stageView = item.GetComponent<LetMeOutStageSelectionView>();
            stageView.MoveToStage(stage);
        }
    }
}
