/*
 * Popup offering two ways to open a locked stage: watching a rewarded video for a free trial, or
 * paying coins. SetLockedStage supplies the chapter, stage and controller that Start then uses.
 * Start creates the alert, hides the coin button when the stage cannot be unlocked, fills the
 * message and plays the appear animation. mFillMsg is called from both SetLockedStage and Start
 * but does nothing until the alert exists. Every action closes the window through the disappear
 * animation and logs analytics with the one-based stage number. Depending on the action, it then
 * unlocks the stage in the controller or hands off to the store or membership view through the
 * static actions.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class LetMeOutStageLockPopupView : MonoBehaviour
{
    /// <summary>
    /// Static hooks invoked with the game name after the popup has closed; if a hook is null, that
    /// branch only closes the popup.
    /// </summary>
    public static Action<string> GotoMembershipViewAction;
    public static Action<string> GotoStoreViewAction;
    [SerializeField] private GameObject m_GameLockedAlertPrefab;
    /// <summary>
    /// Receives the video outcome after the popup closes; the coin and close paths never call it.
    /// </summary>
    public Action<bool> StageUnlockResult;

    private LetMeOutGameLockedAlert lockedAlert;
    private LetMeOutWatchVideoProcessControl m_WatchVideoControl;
    private Image m_Bg;

    /// <summary>
    /// Chapter and stage are zero-based indices; every message and log adds 1 to the stage.
    /// </summary>
    private int m_LockedChapter = 0;
    private int lockedStage;

    private GameSelectionController m_GameSelection;
    /// <summary>
    /// If this runs before Start, the alert is still null and mFillMsg does nothing; Start fills
    /// the message later. If it runs after Start, the message is refilled and the show events are
    /// logged again.
    /// </summary>
    public void SetLockedStage(int chapter, int stage, GameSelectionController gameSelection)
    {
        this.m_LockedChapter = chapter;
        this.lockedStage = stage;
        this.m_GameSelection = gameSelection;

        mFillMsg();
    }
    private void Start()
    {
        // The alert is created as a centered child, and its close, video and coin buttons are
        // bound to this popup's handlers.
        lockedAlert = Instantiate(m_GameLockedAlertPrefab, transform).GetComponent<LetMeOutGameLockedAlert>();
        m_WatchVideoControl = lockedAlert.GetComponent<LetMeOutWatchVideoProcessControl>();
        lockedAlert.transform.localPosition = Vector3.zero;
        lockedAlert.BindActions(mCloseView, mWatchVideoForFreeTrial, UnlockStageWithCoins, true);
        // When the controller reports the stage cannot be unlocked, the coin button is hidden and
        // only close and video remain.
        bool canUnlock = this.m_GameSelection.CanUnlockStage(this.m_LockedChapter, this.lockedStage);
        if (!canUnlock)
        {
            lockedAlert.HideCoinButton();
        }
        m_Bg = transform.Find("bg").GetComponent<Image>();
        mFillMsg();
        AlertEffectPlayer.PlayAppearAnimation(m_Bg, lockedAlert.gameObject);
        CoinIconView.PlaceCoinIconInView(transform, string.Format("click_{0}_chapter_add_coins", this.m_GameSelection.GameName()),
                                       this.m_GameSelection.ConfigObject().CoinIconBackgroundSprite);

    }
    /// <summary>
    /// For stage index 2 the text reads "To try Stage 3 you must complete all levels in Stage 2".
    /// The show-page events are logged each time the message is filled.
    /// </summary>
    void mFillMsg()
    {
        if (lockedAlert != null)
        {
            lockedAlert.FillAlert(string.Format("To try Stage {0} you must complete all levels in Stage {1}", this.lockedStage + 1, this.lockedStage), this.m_GameSelection, LetMeOutGameLockedAlertType.StageLocked);

            string coinGame = InstanceHolder.CoinManager.GetCoinGameTypeFromGameSelection(this.m_GameSelection).ToGameName();
            string chapterId = this.m_GameSelection.ChapterName(this.m_LockedChapter);
            CarPuzzlesBehaviorEventsHelper.LogShowUnlockStagePage(string.Format("click_stage_{0}", this.lockedStage + 1),
                coinGame,
                chapterId,
                this.lockedStage+1);

            Singleton<EventLogger>.Instance.LogEvent("show_unlock_stage_page", "from", string.Format("click_{0}_stage_{1}", coinGame, this.lockedStage + 1));
        }

    }
    void mCloseView()
    {
        // Clears any toast the video control shows, then closes the window only once the disappear
        // animation finishes.
        m_WatchVideoControl.ClearToast();
        AlertEffectPlayer.PlayDisappearAnimation(m_Bg, lockedAlert.gameObject, () =>
        {
            WindowManagerV2.CloseView((int)WindowLayerV2.Window);
        });

        string coinGame = InstanceHolder.CoinManager.GetCoinGameTypeFromGameSelection(this.m_GameSelection).ToGameName();
        string chapterId = this.m_GameSelection.ChapterName(this.m_LockedChapter);
        CarPuzzlesBehaviorEventsHelper.LogClickUnlockStagePage("close",
            coinGame,
            chapterId,
            this.lockedStage+1);

        Singleton<EventLogger>.Instance.LogEvent("click_unlock_stage_page", "action", string.Format("{0}_{1}_stage_{2}_close", coinGame, chapterId, this.lockedStage + 1));
    }

    void mWatchVideoForFreeTrial()
    {
        // The source tag and callback are set before WatchVideo so the outcome is routed to
        // dismissAndUnlockFreeTrial.
        this.m_WatchVideoControl.where = "free_trail";
        this.m_WatchVideoControl.WatchVideoCallback = dismissAndUnlockFreeTrial;
        this.m_WatchVideoControl.WatchVideo();

        string coinGame = InstanceHolder.CoinManager.GetCoinGameTypeFromGameSelection(this.m_GameSelection).ToGameName();
        string chapterId = this.m_GameSelection.ChapterName(this.m_LockedChapter);
        CarPuzzlesBehaviorEventsHelper.LogClickUnlockStagePage("free_trail", coinGame, chapterId, this.lockedStage+1);

        Singleton<EventLogger>.Instance.LogEvent("click_unlock_stage_page", "action", string.Format("{0}_{1}_stage_{2}_free_trail", coinGame, chapterId, this.lockedStage + 1));
    }

    /// <summary>
    /// Closes the popup in both outcomes. The stage unlock and the StageUnlockResult call happen
    /// inside the animation callback, after the popup is gone. On success, the task dispatch and
    /// reward log run right away. This path passes true to UnlockStagePermanently, while the coin
    /// path passes false.
    /// </summary>
    void dismissAndUnlockFreeTrial(bool unlock)
    {

        AlertEffectPlayer.PlayDisappearAnimation(m_Bg, lockedAlert.gameObject, () =>
        {
            WindowManagerV2.CloseView((int)WindowLayerV2.Window);

            if (unlock)
            {
                this.m_GameSelection.UnlockStagePermanently(this.m_LockedChapter, this.lockedStage, true);
            }

            if (this.StageUnlockResult!=null)
            {
                this.StageUnlockResult(unlock);
            }
        });
        if (unlock)
        {
			TaskEvent.TaskEventDispatcher.DidPlayVideo();
            CarPuzzlesBehaviorEventsHelper.LogGetFreeTrailReward(this.m_GameSelection.GameName(), this.m_GameSelection.ChapterName(this.m_LockedChapter), this.lockedStage);
        }

    }

    /// <summary>
    /// Closes the popup, then opens the membership view through GotoMembershipViewAction, and logs
    /// the click.
    /// </summary>
    void mUnlockVIP()
    {
        AlertEffectPlayer.PlayDisappearAnimation(m_Bg, lockedAlert.gameObject, () =>
        {
            WindowManagerV2.CloseView((int)WindowLayerV2.Window);
            if (GotoMembershipViewAction!=null)
            {
                GotoMembershipViewAction(this.m_GameSelection.GameName());
            }
        });

        string coinGame = InstanceHolder.CoinManager.GetCoinGameTypeFromGameSelection(this.m_GameSelection).ToGameName();
        string chapterId = this.m_GameSelection.ChapterName(this.m_LockedChapter);
        CarPuzzlesBehaviorEventsHelper.LogClickUnlockStagePage("click_unlock_for_free", coinGame, chapterId, this.lockedStage+1);

        Singleton<EventLogger>.Instance.LogEvent("click_unlock_stage_page", "action", string.Format("{0}_{1}_stage_{2}_unlock_for_free", coinGame, chapterId, this.lockedStage + 1));
    }

    /// <summary>
    /// The price comes from the alert's coin button. With 500 coins and a price of 300, the stage
    /// is unlocked first and 200 coins remain. With too few coins, the popup closes, the store
    /// opens, and the result is logged with price 0. The click event is logged after the result in
    /// both branches.
    /// </summary>
    void UnlockStageWithCoins(int price)
    {
        m_WatchVideoControl.ClearToast();

        string gameName = InstanceHolder.CoinManager.GetCoinGameTypeFromGameSelection(this.m_GameSelection).ToGameName();  
        string chapterId = this.m_GameSelection.ChapterName(this.m_LockedChapter);
        // The comparison is greater-or-equal, so holding exactly the price is enough.
        if (InstanceHolder.CoinManager.Coins >= price)
        {
            this.m_GameSelection.UnlockStagePermanently(this.m_LockedChapter, this.lockedStage, false);
            InstanceHolder.CoinManager.DecreaseCoins(price);
            AlertEffectPlayer.PlayDisappearAnimation(m_Bg, lockedAlert.gameObject, () =>
            {
                WindowManagerV2.CloseView((int)WindowLayerV2.Window);
           });
            
            CarPuzzlesBehaviorEventsHelper.LogUnlockStagePageResultByCoins(gameName, chapterId, this.lockedStage+1, "success", price);

            Singleton<EventLogger>.Instance.LogEvent("unlock_stage_result_by_coins", "result", string.Format("{0}_{1}_stage_{2}_{3}",gameName, chapterId, this.lockedStage+1, price));
        }
        else
        {
            AlertEffectPlayer.PlayDisappearAnimation(m_Bg, lockedAlert.gameObject, () =>
            {
                WindowManagerV2.CloseView((int)WindowLayerV2.Window);
                if (GotoStoreViewAction!=null)
                {
                    GotoStoreViewAction(gameName);
                }
            });
            CarPuzzlesBehaviorEventsHelper.LogUnlockStagePageResultByCoins(gameName, chapterId, this.lockedStage+1, "no_enough_coins", 0);
            Singleton<EventLogger>.Instance.LogEvent("unlock_stage_result_by_coins", "result", string.Format("{0}_{1}_stage_{2}_no_enough_coins", gameName, chapterId, this.lockedStage+1));

        }
        CarPuzzlesBehaviorEventsHelper.LogClickUnlockStagePage("click_coins", gameName, chapterId, this.lockedStage + 1);
        Singleton<EventLogger>.Instance.LogEvent("click_unlock_stage_page", "action", string.Format("{0}_{1}_stage_{2}_coins", gameName, chapterId, this.lockedStage + 1));
    }
}
