using GameProgress;
using SlideCarGame;
using TaskEvent;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The rules the three progress managers share (ProgressGameSelectionController), through the
/// Slide Car one: 2 chapters of 2 stages of 8 games.
/// </summary>
public class ProgressManagerTests
{
    private static SlideCarGameProgressManager Fresh()
    {
        // The singleton survives between tests, so InitData resets it to a fresh save.
        SlideCarGameProgressManager manager = SlideCarGameProgressManager.Instance;
        manager.InitData();
        return manager;
    }

    [Fact]
    public void AFreshSaveOpensOnlyTheFirstGame()
    {
        TestWorld.Fresh();
        SlideCarGameProgressManager manager = Fresh();

        Assert.Equal(GameCompleteState.playing, manager.GameState(0, 0, 0));
        Assert.Equal(GameCompleteState.future_play, manager.GameState(0, 0, 1));
        Assert.Equal(GameCompleteState.playing, manager.StageState(0, 0));
        Assert.Equal(GameCompleteState.future_play, manager.StageState(0, 1));
        Assert.True(manager.IsChapterLocked(1));
        Assert.Equal(0, manager.LatestPlayedChapterIndex());
        Assert.Equal(0, manager.LatestPlayedStageIndex(0));
        Assert.Equal(0, manager.LatestPlayedGameIndex(0, 0));
        // Stages outside the 2 chapters report played.
        Assert.Equal(GameCompleteState.played, manager.StageState(-1, 0));
        Assert.Equal(GameCompleteState.played, manager.StageState(2, 0));
        Assert.Equal(0, manager.MinPlayableButNotPlayedGame().Game);
    }

    [Fact]
    public void APassOpensTheNextGameAndAFinishedStageTheNextStageAndChapter()
    {
        TestWorld.Fresh();
        SlideCarGameProgressManager manager = Fresh();
        int finished = 0;
        int unlocks = 0;
        // GameFinishHandler fires on every pass, GameUnlockHandler only when a stage is finished.
        manager.GameFinishHandler += (c, s, g) => finished++;
        manager.GameUnlockHandler += () => unlocks++;

        manager.DidPlay(0, 0, 0);
        Assert.Equal(GameCompleteState.played, manager.GameState(0, 0, 0));
        Assert.Equal(GameCompleteState.playing, manager.GameState(0, 0, 1));
        Assert.Equal(1, manager.MinPlayableButNotPlayedGame().Game);

        for (int game = 1; game < 8; game++)
        {
            manager.DidPlay(0, 0, game);
        }
        // Eight passes, but only the finished stage unlocks anything.
        Assert.Equal(8, finished);
        Assert.Equal(1, unlocks);
        Assert.Equal(GameCompleteState.played, manager.StageState(0, 0));
        Assert.Equal(GameCompleteState.playing, manager.GameState(0, 1, 0));
        Assert.Equal(7, manager.LatestPlayedGameIndex(0, 0));

        for (int game = 0; game < 8; game++)
        {
            manager.DidPlay(0, 1, game);
        }
        // Finishing chapter 0 opens chapter 1, but only its first stage.
        Assert.False(manager.IsChapterLocked(1));
        Assert.Equal(GameCompleteState.playing, manager.GameState(1, 0, 0));
        Assert.Equal(GameCompleteState.future_play, manager.GameState(1, 1, 0));
        // 2 stages x 8 games.
        Assert.Equal(16, manager.TotalFinishedGames());

        // The saved store numbers stages across chapters: flat stage 2 is chapter 1 stage 0, and
        // flat stage 1 is chapter 0 stage 1.
        GameProgressManager saved = new GameProgressManager("sysavo");
        Assert.Equal(GameCompleteState.playing, saved.GameState(2, 0));
        Assert.Equal(GameCompleteState.played, saved.GameState(1, 7));
    }

    private static TaskModel Task(string id)
    {
        // Throws if no task has this id.
        return MonoSingleton<TaskManager>.Instance.TaskList.Find(t => t.TaskData.task_id == id).TaskData;
    }

    [Fact]
    public void PassesReachTheTasksAsGamesPlayedAndOneFinishedStage()
    {
        TestWorld.Fresh();
        MonoSingleton<TaskManager>.Instance.InitTasks();
        SlideCarGameProgressManager manager = Fresh();

        manager.DidPlay(0, 0, 0);
        // One pass completes the daily play task, leaving its reward unreceived.
        Assert.Equal(TaskCompleteStatu.unreceived, Task("daily_play_games").task_statu);
        for (int game = 1; game < 7; game++)
        {
            manager.DidPlay(0, 0, game);
        }
        // Seven passes do not finish the stage, so the stage task is still uncomplete.
        Assert.Equal(TaskCompleteStatu.uncomplete, Task("stage_finish_slide_car").task_statu);

        manager.DidPlay(0, 0, 7);
        manager.DidPlay(0, 0, 7);
        // Finishing the stage leaves the reward unreceived, even after a repeated pass of game 7.
        Assert.Equal(TaskCompleteStatu.unreceived, Task("stage_finish_slide_car").task_statu);
        TaskEventDispatcher.CollectReward("stage_finish_slide_car");
        // Collecting returns the task to uncomplete, so it can be earned again.
        Assert.Equal(TaskCompleteStatu.uncomplete, Task("stage_finish_slide_car").task_statu);
    }

    [Fact]
    public void AFreeTrialStageOpensOnlyItsTrialGamesUntilItIsBought()
    {
        TestWorld.Fresh();
        SlideCarGameProgressManager manager = Fresh();
        // The trial covers some games of the stage, never all 8.
        int trial = manager.FreeTrialGamesCount(0, 1);
        Assert.True(trial > 0 && trial < 8);

        // The true argument opens the stage as a free trial only.
        manager.UnlockStagePermanently(0, 1, true);
        Assert.True(manager.IsFreeTrialStage(0, 1));
        Assert.True(manager.IsFreeTrialGame(0, 1, trial - 1));
        Assert.False(manager.IsFreeTrialGame(0, 1, trial));
        for (int game = 0; game < trial; game++)
        {
            Assert.Equal(GameCompleteState.playing, manager.GameState(0, 1, game));
            manager.DidPlay(0, 1, game);
        }
        // Passing every trial game still leaves the next game locked.
        Assert.Equal(GameCompleteState.future_play, manager.GameState(0, 1, trial));

        // Buying opens the rest, and no game counts as a trial any more.
        manager.UnlockStagePermanently(0, 1);
        Assert.Equal(GameCompleteState.playing, manager.GameState(0, 1, trial));
        Assert.False(manager.IsFreeTrialGame(0, 1, 0));
    }

    [Fact]
    public void UnlockingAChapterOpensItsFirstStageAndOnlyAPlayableGameStarts()
    {
        TestWorld.Fresh();
        GameSetup.SetUpShared();
        Player.Frames(1);
        SlideCarGameProgressManager manager = Fresh();
        int unlocks = 0;
        manager.GameUnlockHandler += () => unlocks++;

        // Clicking a game in a locked chapter opens nothing.
        manager.DidClickGameItem(1, 0, 0);
        Player.Frames(1);
        Assert.Null(GameObject.Find("SlideCarGamingView"));

        manager.UnlockChapterPermanently(1);
        Assert.Equal(1, unlocks);
        Assert.True(manager.CanPlayGame(1, 0, 0));
        Assert.False(manager.IsStageLocked(1, 0));

        manager.DidClickGameItem(1, 0, 0);
        Assert.Equal("SlideCarGamingView", WindowManagerV2.GetTopView().Name);
        Assert.Equal(1, Singleton<SCGamingManager>.Instance.currentGameInfo.Chapter);
        // 16 games per chapter, so chapter 1's first game has global index 16.
        Assert.Equal(16, manager.GameGlobalIndex(1, 0, 0));
    }

    [Fact]
    public void RepairingAStageKeepsItsUnbrokenRunAndEndsOnItsLastFinishedGame()
    {
        TestWorld.Fresh();
        GameProgressManager progress = new GameProgressManager("sysavo");
        // Flat stage 1 has games 0, 1 and 3 finished, with 2 missing.
        progress.DidFinishGame(1, 0);
        progress.DidFinishGame(1, 1);
        progress.DidFinishGame(1, 3);

        // The repair keeps the unbroken run 0 and 1 and drops 3, so the last played game is 1.
        progress.FixGameProgress(0);
        Assert.Equal(1, progress.LastPlayedGame(1));
        Assert.Equal(GameCompleteState.future_play, progress.GameState(1, 3));
    }
}
