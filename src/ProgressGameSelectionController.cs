using System;
using GameProgress;
using TaskEvent;
using UnityEngine;

/// <summary>
/// The selection data the three progress managers share: a fixed grid of chapters, stages and
/// games saved through GameProgressManager. Chapter and stage are flattened into one stage key
/// (chapter * stages per chapter + stage). A subclass names its game and opens its gaming view.
/// </summary>
public abstract class ProgressGameSelectionController : GameSelectionController
{
    private UserCoinManager.GameTypeForCoin m_CoinGameType;
    private int m_ChapterCount;
    private int m_StageCountPerChapter;
    private int m_GameCountPerStage;

    private GameProgressManager m_Progress;
    private GameSelectionConfigObject m_ConfigObject;
    private TaskManager m_RegisteredTaskManager;

    public override event Action<int, int, int> GameFinishHandler;
    public override event Action GameUnlockHandler;

    protected ProgressGameSelectionController(UserCoinManager.GameTypeForCoin coinGameType, int chapterCount, int stageCountPerChapter, int gameCountPerStage)
    {
        m_CoinGameType = coinGameType;
        m_ChapterCount = chapterCount;
        m_StageCountPerChapter = stageCountPerChapter;
        m_GameCountPerStage = gameCountPerStage;
        // The start makes the tasks just before it announces the main scene.
        GameSetup.WillIntoMainScene += delegate { mReachTasks(); };
    }

    /// <summary>
    /// Opens the gaming view on this level. Called only for games that can be played.
    /// </summary>
    protected abstract void StartGame(int chapter, int stage, int game);

    /// <summary>
    /// Loads the saved progress; a fresh save opens chapter 0, stage 0, game 0.
    /// </summary>
    public void InitData()
    {
        m_Progress = new GameProgressManager(GameName());
        if (m_Progress.GameState(0, 0) == GameCompleteState.future_play)
        {
            m_Progress.UnlockStage(0);
            mDidUnlock();
        }
        mReachTasks();
    }

    /// <summary>
    /// Records a pass: the game reads played, the next game opens, and when this pass completes a
    /// stage that is not a free trial, the next stage (or the next chapter's first) opens too.
    /// </summary>
    public void DidPlay(int chapter, int stage, int game)
    {
        bool stageWasDone = mIsStageDone(chapter, stage);
        Progress.DidFinishGame(StageKey(chapter, stage), game);
        bool stageDone = mIsStageDone(chapter, stage);
        if (stageDone)
        {
            mOpenNextStage(chapter, stage);
        }

        mReachTasks();
        TaskEventDispatcher.DidPlayGame(m_CoinGameType);
        if (stageDone && !stageWasDone)
        {
            TaskEventDispatcher.DidFinishGameStage(m_CoinGameType);
        }

        if (GameFinishHandler != null)
        {
            GameFinishHandler(chapter, stage, game);
        }
    }

    private GameProgressManager Progress
    {
        get
        {
            if (m_Progress == null)
            {
                InitData();
            }
            return m_Progress;
        }
    }

    private int StageKey(int chapter, int stage)
    {
        return chapter * m_StageCountPerChapter + stage;
    }

    private bool IsInRange(int chapter, int stage)
    {
        return chapter >= 0 && chapter < m_ChapterCount && stage >= 0 && stage < m_StageCountPerChapter;
    }

    private StageProgress GetStageProgress(int chapter, int stage)
    {
        return Progress.progress.GetStageProgress(StageKey(chapter, stage));
    }

    private bool mIsStageDone(int chapter, int stage)
    {
        return StageFinishedGames(chapter, stage) >= StageGameCount(chapter, stage);
    }

    /// <summary>
    /// A free-trial stage keeps the next one closed: it has to be bought first.
    /// </summary>
    private void mOpenNextStage(int chapter, int stage)
    {
        if (GetStageProgress(chapter, stage).m_IsFreeTrialStage)
        {
            return;
        }
        int nextChapter = chapter;
        int nextStage = stage + 1;
        if (nextStage >= m_StageCountPerChapter)
        {
            nextChapter++;
            nextStage = 0;
        }
        if (nextChapter < m_ChapterCount && !CanPlayGame(nextChapter, nextStage, 0))
        {
            Progress.UnlockStage(StageKey(nextChapter, nextStage));
            mDidUnlock();
        }
    }

    private void mDidUnlock()
    {
        if (GameUnlockHandler != null)
        {
            GameUnlockHandler();
        }
    }

    /// <summary>
    /// Hands this controller to the tasks once they exist (TaskManager.InitTasks has run).
    /// </summary>
    private void mReachTasks()
    {
        TaskManager taskManager = MonoSingleton<TaskManager>.Instance;
        if (taskManager != m_RegisteredTaskManager && taskManager.TaskList != null && taskManager.TaskList.Count > 0)
        {
            m_RegisteredTaskManager = taskManager;
            TaskEventDispatcher.RegisterGameController(m_CoinGameType, this);
        }
    }

    public override string GameName()
    {
        return m_CoinGameType.ToGameName();
    }

    public UserCoinManager.GameTypeForCoin CoinGameType
    {
        get { return m_CoinGameType; }
    }

    public override int ChapterCount()
    {
        return m_ChapterCount;
    }

    public override GameSelectionConfigObject ConfigObject()
    {
        if (m_ConfigObject == null)
        {
            m_ConfigObject = Resources.Load<GameSelectionConfigObject>("GameSelection/GameSelectionConfig");
        }
        return m_ConfigObject;
    }

    /// <summary>
    /// The highest chapter with a passed game, 0 when none.
    /// </summary>
    public override int LatestPlayedChapterIndex()
    {
        for (int chapter = m_ChapterCount - 1; chapter > 0; chapter--)
        {
            if (ChapterFinishedGame(chapter) > 0)
            {
                return chapter;
            }
        }
        return 0;
    }

    /// <summary>
    /// The highest stage of the chapter with a passed game, 0 when none.
    /// </summary>
    public override int LatestPlayedStageIndex(int chapterIndex)
    {
        for (int stage = m_StageCountPerChapter - 1; stage > 0; stage--)
        {
            if (StageFinishedGames(chapterIndex, stage) > 0)
            {
                return stage;
            }
        }
        return 0;
    }

    /// <summary>
    /// The game of the stage passed last, 0 when none.
    /// </summary>
    public override int LatestPlayedGameIndex(int chapterIndex, int stage)
    {
        if (!IsInRange(chapterIndex, stage))
        {
            return 0;
        }
        return Math.Max(0, GetStageProgress(chapterIndex, stage).LastPlayedGame);
    }

    public override string ChapterName(int chapterIndex)
    {
        return "Chapter " + (chapterIndex + 1);
    }

    public override int ChapterTotalGame(int chapterIndex)
    {
        return m_StageCountPerChapter * m_GameCountPerStage;
    }

    public override int ChapterFinishedGame(int chapterIndex)
    {
        int total = 0;
        for (int stage = 0; stage < m_StageCountPerChapter; stage++)
        {
            total += StageFinishedGames(chapterIndex, stage);
        }
        return total;
    }

    public override int ChapterStageCount(int chapterIndex)
    {
        return m_StageCountPerChapter;
    }

    public override int StageGameCount(int chapterIndex, int stage)
    {
        return m_GameCountPerStage;
    }

    public override int StageFinishedGames(int chapterIndex, int stage)
    {
        if (!IsInRange(chapterIndex, stage))
        {
            return 0;
        }
        return Progress.progress.PlayedGameCountInStage(StageKey(chapterIndex, stage));
    }

    public override bool CanPlayGame(int chapter, int stage, int game)
    {
        return GameState(chapter, stage, game) != GameCompleteState.future_play;
    }

    public override int GameStars(int chapter, int stage, int game)
    {
        if (!IsInRange(chapter, stage))
        {
            return -1;
        }
        return GetStageProgress(chapter, stage).StarsReward(game);
    }

    /// <summary>
    /// future_play = locked, playing = open and not passed, played = passed. A free-trial stage
    /// opens only its trial games. A place outside the grid reads as played, as the global-index
    /// form of the base does.
    /// </summary>
    public override GameCompleteState GameState(int chapter, int stage, int game)
    {
        if (!IsInRange(chapter, stage))
        {
            return GameCompleteState.played;
        }
        StageProgress stageProgress = GetStageProgress(chapter, stage);
        if (stageProgress.m_IsFreeTrialStage && game >= stageProgress.m_FreeTrialGamesCount)
        {
            return GameCompleteState.future_play;
        }
        return stageProgress.GameState(game);
    }

    /// <summary>
    /// future_play while the stage's first game is locked, played once all its games are passed.
    /// </summary>
    public override GameCompleteState StageState(int chapter, int stage)
    {
        if (!IsInRange(chapter, stage))
        {
            return GameCompleteState.played;
        }
        if (!CanPlayGame(chapter, stage, 0))
        {
            return GameCompleteState.future_play;
        }
        return mIsStageDone(chapter, stage) ? GameCompleteState.played : GameCompleteState.playing;
    }

    public override void DidClickGameItem(int chapter, int stage, int game)
    {
        if (!CanPlayGame(chapter, stage, game))
        {
            return;
        }
        StartGame(chapter, stage, game);
    }

    public override void UnlockChapterPermanently(int chapter, bool isFreeTrialStage = false)
    {
        UnlockStagePermanently(chapter, 0, isFreeTrialStage);
    }

    /// <summary>
    /// A trial opens the first FreeTrialGamesCount games; a full unlock ends any trial, and if the
    /// stage is already done the next stage opens as after its last pass.
    /// </summary>
    public override void UnlockStagePermanently(int chapter, int stage, bool isFreeTrialStage = false)
    {
        Progress.UnlockStagePermanently(StageKey(chapter, stage), isFreeTrialStage, FreeTrialGamesCount(chapter, stage));
        mDidUnlock();
        if (mIsStageDone(chapter, stage))
        {
            mOpenNextStage(chapter, stage);
        }
    }

    public override bool IsFreeTrialGame(int chapter, int stage, int game)
    {
        if (!IsInRange(chapter, stage))
        {
            return false;
        }
        return Progress.IsFreeTrialGame(StageKey(chapter, stage), game);
    }
}
