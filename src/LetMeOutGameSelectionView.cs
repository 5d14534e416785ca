/*
 * Shows one stage's games as a scrolling grid of rows, four games per row, in a LoopListView2.
 * FillGames stores the chapter and stage and works out the row count. On the first call it
 * initializes the list with OnGetItemByIndex as the row builder; on later calls it only resizes
 * and refreshes the list. Each row is built on demand from per-game star and state models read
 * from the shared GameSelection controller. Finish and unlock events from that controller redraw
 * the affected rows. The appear animation fades the grid in, scrolls near the latest played game
 * and starts each shown row's intro effect.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

public class LetMeOutGameSelectionView : WindowViewController
{
    [SerializeField] private string ChapterSelectionViewName = "LetMeOutSelectChapterView";
    [SerializeField] private string GameSelectionRowViewName = "LetMeOutGameSelectionRow";
    [SerializeField] private LoopListView2 itemListView;
    [SerializeField] private Button backBtn;
    [SerializeField] private Text m_StageLabel;
    [SerializeField] private CanvasGroup mSelectionCanvasGroup;

    private GameObject backGroundBg;
    /// <summary>
    /// Column count of the grid: game index g sits in row g / 4, so game 9 is in row 2.
    /// </summary>
    private static int ItemsCountPerRow = 4;
    private int rowCount;
    private int chapter;
    private int stage;
    private int gameCount;

    /// <summary>
    /// Set by the first FillGames call. It decides between initializing and resizing the list, and
    /// it stops ViewIsUncovered from animating before any list exists.
    /// </summary>
    private bool alreadyInitList = false;

    private float selectionViewHeight;
    private float selectionItemHeight;

    public GameSelectionController GameSelection;
    public string from;

    private SpriteState spriteState;
    /// <summary>
    /// Replays the appear animation when a view covering this one closes, but only once the list
    /// has been filled.
    /// </summary>
    public override void ViewIsUncovered(WindowViewInfo closedView)
    {
        if(alreadyInitList){
            StartCoroutine(PlayAppearAnimation());
        }
    }

     private void Awake()
    {
        backBtn.onClick.AddListener(onBackClicked);
    }

    private void Start()
    {
        CoinIconView.PlaceCoinIconInView(transform, string.Format("click_{0}_stage_add_coins", this.GameSelection.GameName()),
                                                          this.GameSelection.ConfigObject().CoinIconBackgroundSprite);
        // These subscriptions are removed both in onBackClicked and in OnDestroy; removing a
        // delegate that is no longer attached has no effect in C#.
        GameSelection.GameFinishHandler += handleGameFinish;
        GameSelection.GameUnlockHandler += handleGameUnlock;
        CarPuzzlesBehaviorEventsHelper.LogShowLevelPage(from, this.GameSelection.GameName());
       
    }

    private void OnDestroy(){
        GiftNotificationCenter.Instance.RemoveNotification(this, GameSelectionNotificationConst.BackToGameSelection);
        GameSelection.GameFinishHandler -= handleGameFinish;
        GameSelection.GameUnlockHandler -= handleGameUnlock;
    }

    /// <summary>
    /// A finish in another chapter or stage refills the whole view with that chapter and stage. A
    /// finish in the shown stage redraws only the finished game's row and the row after it, so
    /// finishing game 7 (row 1) also redraws row 2, which holds game 8.
    /// </summary>
    void handleGameFinish(int chapter, int stage, int game) {
        if(this.chapter != chapter || this.stage != stage ) {
            FillGames(chapter, stage);
        } else if(this.chapter == chapter && this.stage == stage) {
            int i = game/ItemsCountPerRow;
            itemListView.RefreshItemByItemIndex(i);
            // Keeps the second refresh inside the list when the finished game is in the last row.
            if(i+1 < rowCount) {
                itemListView.RefreshItemByItemIndex(i+1);
            }
        }
    }

    private void handleGameUnlock() {
        itemListView.RefreshAllShownItem();
    }

    //back to chapter selection Page
    private void onBackClicked()
    {
        // Unsubscribes before closing so controller events stop reaching this view while it leaves
        // the screen.
        GameSelection.GameFinishHandler -= handleGameFinish;
        GameSelection.GameUnlockHandler -= handleGameUnlock;
        InstanceHolder.CommonSoundPlayer.PlayButtonClickSound();
        WindowManagerV2.CloseView((int)WindowLayerV2.Window);
        GiftNotificationCenter.Instance.PostNotification(GameSelectionNotificationConst.BackToChapterSelection, null);
        // Opens the chapter selection view only if it is not already in the window layer, and
        // hands it the same controller.
        if(WindowManagerV2.GetViewIndex(ChapterSelectionViewName, (int)WindowLayerV2.Window) < 0) { 
            var chaptersViewGO = WindowManagerV2.ShowView(ChapterSelectionViewName, (int)WindowLayerV2.Window, true, true);           
            chaptersViewGO.GetComponent<LetMeOutChapterSelectionView>().GameSelection = GameSelection;
        }

        CarPuzzlesBehaviorEventsHelper.LogClickLevelPage(this.GameSelection.GameName(), "click_level_page_return");
    }

    public void FillGames(int chapter, int stage) 
    {
        this.chapter = chapter;
        this.stage = stage;
        m_StageLabel.text = "STAGE " + (stage + 1);
        gameCount = GameSelection.StageGameCount(chapter, stage);
        // Ceiling division: 10 games give 10 / 4 = 2 full rows, and the remainder of 2 adds a
        // third row, while 8 games give exactly 2 rows.
        rowCount = gameCount / ItemsCountPerRow;
        if (gameCount % ItemsCountPerRow > 0)
        {
            rowCount++;
        }

        if(alreadyInitList){
            itemListView.SetListItemCount(rowCount, true);
            itemListView.RefreshAllShownItem();
        }else{
            alreadyInitList = true;
            itemListView.InitListView(rowCount, OnGetItemByIndex);
            StartCoroutine(PlayAppearAnimation());
        }

    }

    /// <summary>
    /// Row builder the list view calls for each visible row; an index outside 0..rowCount-1 yields
    /// null. The last row can be short: with 10 games, row 2 gets only games 8 and 9.
    /// </summary>
    private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
    {
        if (index < 0 || index >= rowCount)
        {
            return null;
        }
        
        List<LetMeOutGameItemModel> gameModels = new List<LetMeOutGameItemModel>();
        for(int i = 0; i < ItemsCountPerRow; i++) {
            int gameIndex = index*ItemsCountPerRow+i;
            if(gameIndex < gameCount) {
                var model = new LetMeOutGameItemModel();
                model.gameIndex = gameIndex;
                model.stars = GameSelection.GameStars(chapter, stage, gameIndex);
                model.state = GameSelection.GameState(chapter, stage, gameIndex);
                gameModels.Add(model);
            }
        }
        LoopListViewItem2 item = listView.NewListViewItem(GameSelectionRowViewName);          
        LetMeOutGameSelectionRow itemScript = item.GetComponent<LetMeOutGameSelectionRow>();
        itemScript.GameSelection = GameSelection;
        itemScript.RenderRow(chapter, stage, gameModels);
        // Runs for every row built, but the background is instantiated only once; the back button
        // sprites are reassigned each time.
        ChangeBackRround();
        return item;
    }

    //change backgroud
    private void ChangeBackRround()
    {
        // Created lazily on the first row and moved to first sibling so it draws behind the view's
        // other children.
        if(backGroundBg == null){
            backGroundBg = GameObject.Instantiate(GameSelection.ConfigObject().ChapterSelectionViewBg, this.transform);
            backGroundBg.transform.SetAsFirstSibling();
        }
        this.backBtn.GetComponent<Image>().sprite = GameSelection.ConfigObject().ChapterSelectionViewBackBttonSprite;
        spriteState.pressedSprite = GameSelection.ConfigObject().ChapterSelectionViewBackBttonPressedSprite;;
        this.backBtn.spriteState = spriteState;
    }

    private IEnumerator PlayAppearAnimation() {
        // Hides the grid for two frames before showing it and scrolling.
        mSelectionCanvasGroup.alpha = 0;
        yield return null;
        yield return null;
        mSelectionCanvasGroup.alpha = 1;
        int row = GameSelection.LatestPlayedGameIndex(chapter, stage)/ItemsCountPerRow;
        // Scrolls so the latest played game's row sits two rows below the top where possible:
        // latest game 13 gives row 3, so the list moves to row 1, and rows 0 and 1 clamp to 0.
        row = Mathf.Max(row-2, 0);
        itemListView.MovePanelToItemIndex(row, 0f);


        LetMeOutGameSelectionRow firstVisibleRow = null; 
        // Indices with no shown, active item are skipped. The first shown row is handed to every
        // shown row as FirstVisibleRowAfterViewAppear before each row plays its intro effect.
        for(int i = 0; i < gameCount; ++i) {
            LoopListViewItem2 item = itemListView.GetShownItemByIndex(i);
            if(item == null || !item.gameObject.activeSelf) {
                continue;     
            }

            LetMeOutGameSelectionRow rowScript = item.GetComponent<LetMeOutGameSelectionRow>();
            if(firstVisibleRow == null) {
                firstVisibleRow = rowScript;
            }
            rowScript.FirstVisibleRowAfterViewAppear = firstVisibleRow;
            rowScript.ShowInitEffect();
        }
        
    }
}
