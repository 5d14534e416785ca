/*
 * Describes a game's content as chapters that hold stages that hold games, which the selection
 * screens read through one interface. Subclasses supply counts, states, names and click handling.
 * The virtual defaults build on those: totals, conversion between a (chapter, stage, game) triple
 * and a flat global index, the next game, and lock and unlock rules based on CanPlayGame.
 * Free-trial checks combine StageState, IsFreeTrialGame and a count from the remote gift config,
 * so those overrides decide what the defaults return.
 */
using UnityEngine;
using DG.Tweening;
using GameProgress;
using GiftClient;
using System;

public abstract class GameSelectionController{

    //MARK: - 需要子类实现的内容
    /// <summary>
    ///返回当前游戏名称
    /// </summary>
    public abstract string GameName();
    /// <summary>
    /// 一共有几个章节
    /// </summary>
    public abstract int ChapterCount();
    /// <summary>
    /// GameSelection页面的内容的视觉配置
    /// </summary>
    public abstract GameSelectionConfigObject ConfigObject();
    /// <summary>
    /// 最后一个玩过的章节。没玩过则返回-1
    /// </summary>
    public abstract int LatestPlayedChapterIndex();
    /// <summary>
    /// 某个章节最后完成的游戏。没玩过则返回-1
    /// </summary>
    public abstract int LatestPlayedStageIndex(int chapterIndex);
    /// <summary>
    /// 某个关卡最后完成的游戏。没玩过则返回-1
    /// </summary>
    public abstract int LatestPlayedGameIndex(int chapterIndex, int stage);
    /// <summary>
    /// 某一个章节的名称
    /// </summary>
    public abstract string ChapterName(int chapterIndex);
    /// <summary>
    /// 某一个章节的游戏的数量
    /// </summary>
    public abstract int ChapterTotalGame(int chapterIndex);
    /// <summary>
    /// 某一个章节已经完成的游戏数量
    /// </summary>
    public abstract int ChapterFinishedGame(int chapterIndex);
    /// <summary>
    /// 某一个章节的关卡数量
    /// </summary>
    public abstract int ChapterStageCount(int chapterIndex);
    /// <summary>
    /// 某一个章节的某关卡包含的游戏的数量
    /// </summary>
    public abstract int StageGameCount(int chapterIndex, int stage);
    /// <summary>
    /// 某一个章节的某关卡**已经**完成的游戏的数量
    /// </summary>
    public abstract int StageFinishedGames(int chapterIndex, int stage);

    /// <summary>
    /// 完成了某一个游戏的回调，参数是章节、关卡、游戏索引
    /// </summary>
    public abstract event Action<int, int, int> GameFinishHandler;
    /// <summary>
    /// 解锁了一个关卡的回调
    /// </summary>
    public abstract event Action GameUnlockHandler;
    /// <summary>
    /// 根据这个方法的返回值来决定游戏图标边缘是否有高亮闪烁效果
    /// </summary>
    public abstract bool CanPlayGame(int chapter, int stage, int game);
    /// <summary>
    /// 某一个游戏的成绩，基本没用过
    /// </summary>
    public abstract int GameStars(int chapter, int stage, int game);
    /// <summary>
    /// 某一个游戏的状态，用于在关卡选择页取色，对应的状态有:未玩,玩过未通过,玩过通过
    /// </summary>
    public abstract GameCompleteState GameState(int chapter, int stage, int game);
    /// <summary>
    /// 某一个关卡的状态，用于关卡图片钮取色用
    /// </summary>
    public abstract GameCompleteState StageState(int chapter, int stage);
    /// <summary>
    /// 点击了关卡选择页的某一个游戏，一般用于进入游戏
    /// </summary>
    public abstract void DidClickGameItem(int chapter, int stage, int game);

    //MARK: - 可选的子类实现的方法
    /// <summary>
    /// 所有的关卡数量
    /// </summary>
    public virtual int TotalGames(){
        // Sums StageGameCount over every stage rather than using ChapterTotalGame, so the two can
        // differ if a subclass makes them disagree.
        var chapterCount = ChapterCount();
        int total = 0;
        for(int chapter = 0; chapter < chapterCount; chapter++){
            int stageCount = ChapterStageCount(chapter);
            for(int stage = 0; stage < stageCount; stage++){
                total += StageGameCount(chapter, stage);
            }
        }
        return total;
    }
    /// <summary>
    /// 所有的章节完成的关卡数量
    /// </summary>
    public virtual int TotalFinishedGames(){
        // Relies on each chapter's ChapterFinishedGame, so its accuracy depends entirely on that
        // override.
        var chapterCount = ChapterCount();
        int total = 0;
        for(int chapter = 0; chapter < chapterCount; chapter++){
            total += ChapterFinishedGame(chapter);
        }
        return total;
    }
    /// <summary>
    /// 所有的章节的总共的stage的总数
    /// </summary>
    /// <returns>The stages.</returns>
    public virtual int TotalStages()
    {
        var chapterCount = ChapterCount();
        int total = 0;
        for (int i = 0; i < chapterCount; i++)
        {
            total += ChapterStageCount(i);
        }
        return total;
    }

    /// <summary>
    /// 最小的可以玩但是没有玩的游戏
    /// </summary>
    public virtual GameSelectionInfo MinPlayableButNotPlayedGame()
    {
        // If no game is in the playing state, this freshly constructed info is returned unchanged.
        GameSelectionInfo info = new GameSelectionInfo();
        var chapterCount = ChapterCount();
        for(int chapter = 0; chapter < chapterCount; chapter++){
            var stageCount = ChapterStageCount(chapter);
            for (int stage = 0; stage < stageCount; stage++)
            {
                var gameCount = StageGameCount(chapter, stage);
                for (int game = 0; game < gameCount; game++)
                {
                    // The scan runs chapter by chapter, then stage, then game, so the first match
                    // is the earliest playable game in play order.
                    if (GameState(chapter, stage, game) == GameCompleteState.playing)
                    {
                        info.Chapter = chapter;
                        info.Stage = stage;
                        info.Game = game;
                        return info;
                    }
                }
            }
        }
        return info;
    }
    /// <summary>
    /// 游戏总数的范围内，某一个游戏的状态
    /// </summary>
    public virtual GameCompleteState GameState(int globalGameIndex)
    {
        // Counts games in play order until the running count reaches the wanted zero-based index.
        // Example: with stages of 3 and 2 games, global index 4 lands on chapter 0, stage 1, game
        // 1.
        var chapterCount = ChapterCount();
        int total = 0;
        for (int chapter = 0; chapter < chapterCount; chapter++)
        {
            int stageCount = ChapterStageCount(chapter);
            for (int stage = 0; stage < stageCount; stage++)
            {
                var gameCount = StageGameCount(chapter, stage);
                for (int game = 0; game < gameCount; game++)
                {
                    total++;
                    if(globalGameIndex == total - 1){
                        return GameState(chapter, stage, game);
                    }
                }
            }
        }
        // An index below zero or past the last game never matches and is reported as played.
        return GameCompleteState.played;
    }
    /// <summary>
    /// 返回章节、关卡、游戏的索引在游戏总数的索引值
    /// </summary>
    public virtual int GameGlobalIndex(int chapter, int stage, int game){
        // The inverse of the global-index walk above: it adds every game of earlier chapters, then
        // earlier stages of this chapter, then the game offset. Example: with chapter 0 holding
        // stages of 3 and 2 games, (1, 0, 1) gives 5 + 0 + 1 = 6. The inputs are not
        // range-checked.
        int total = 0;
        for (int i = 0; i < chapter; i++){
            var stageCount = ChapterStageCount(i);
            for (int j = 0; j < stageCount; j++){
                total += StageGameCount(i, j);
            }
        }
        for (int j = 0; j < stage; j++)
        {
            total += StageGameCount(chapter, j);
        }
        return total + game;
        
    }

    /// <summary>
    /// 根据章节、关卡、游戏索引返回下一游戏的章节、关卡、游戏索引信息
    /// </summary>
    public virtual GameSelectionInfo NextGameInfo(int chapter, int stage, int game){
        int nextChapter = chapter;
        int nextStage = stage;
        int nextGame = game + 1;
        // Past the last game of a stage, move to game 0 of the next stage. Example: in a 3-game
        // stage, game 2 moves to the next stage's game 0.
        if (nextGame >= StageGameCount(chapter, stage)){
            nextStage++;
            nextGame = 0;
        }
        // Past the last stage, move to stage 0 of the next chapter. This check uses the current
        // chapter's stage count.
        if (nextStage >= ChapterStageCount(chapter)){
            nextChapter++;
            nextStage = 0;
        }

        // There is no game after the last one, so the input position is returned unchanged instead
        // of an out-of-range chapter.
        if (nextChapter >= ChapterCount()){
            nextChapter = chapter;
            nextStage = stage;
            nextGame = game;
        }

        return new GameSelectionInfo() { Chapter = nextChapter, Stage = nextStage, Game = nextGame};
    }

    /// <summary>
    /// 章节是否未解锁，用于关卡图片钮显示未解锁图片
    /// </summary>
    public virtual bool IsChapterLocked(int chapter)
    {
        // The first chapter is never locked. Any other chapter counts as locked when its first
        // game cannot be played.
        if (chapter == 0) return false;
        return !CanPlayGame(chapter, 0, 0);
    }
    /// <summary>
    /// 某一个章节是否可以解锁，用于关卡图片钮上图标的显示
    /// </summary>
    public virtual bool CanUnlockChapter(int chapter)
    {
        if (chapter == 0) return true;
        // A chapter can be unlocked only once the previous chapter is open and that chapter's
        // first stage is not in free trial.
        return !IsChapterLocked(chapter - 1) && !IsFreeTrialStage(chapter - 1, 0);
    }
    /// <summary>
    /// 某一个关卡的状态，用于关卡图片钮取未解锁状态
    /// </summary>
    public virtual bool IsStageLocked(int chapter, int stage)
    {
        // The very first stage is always open. Other stages follow CanPlayGame for their first
        // game.
        if (chapter == 0 && stage == 0) return false;
        return !CanPlayGame(chapter, stage, 0);
    }
    /// <summary>
    /// 某一个关卡是否可以解锁，用于图片钮上图标的显示
    /// </summary>
    public virtual bool CanUnlockStage(int chapter, int stage)
    {
        // A locked chapter blocks all of its stages, stage 0 included, before the stage-0 shortcut
        // is checked.
        if (IsChapterLocked(chapter)) return false;
        if (stage == 0) return true;
        return !IsStageLocked(chapter, stage - 1) && !IsFreeTrialStage(chapter, stage - 1);
    }
    /// <summary>
    /// 解锁某章节
    /// </summary>
    /// <param name="chapter">Chapter.</param>
    /// <param name="isFreeTrialStage">If set to <c>true</c> is free trial stage.</param>
    public virtual void UnlockChapterPermanently(int chapter, bool isFreeTrialStage = false)
    {
        
    }

    /// <summary>
    /// 解锁某一关
    /// </summary>
    /// <param name="chapter">章节索引.</param>
    /// <param name="stage">关卡索引.</param>
    /// <param name="isFreeTrialStage">If set to <c>true</c> 是free关</param>
    public virtual void UnlockStagePermanently(int chapter, int stage, bool isFreeTrialStage = false)
    {
        
    }
    /// <summary>
    /// 某一个关卡是否作为free关卡
    /// </summary>
    public virtual bool IsFreeTrialStage(int chapter, int stage){
        // A stage counts as free trial only while it is in the playing state and at least one of
        // its first FreeTrialGamesCount games is a free-trial game. With the default
        // IsFreeTrialGame this is always false.
        if (StageState(chapter, stage) == GameCompleteState.playing)
        {
            int freeTrialGamesToBeCheckedCount = FreeTrialGamesCount(chapter, stage);
            for (int game = 0; game < freeTrialGamesToBeCheckedCount; game++)
            {
                if (IsFreeTrialGame(chapter, stage, game))
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// 某个游戏是否是free关，用于展示free关的schedule的效果
    /// </summary>
    public virtual bool IsFreeTrialGame(int chapter, int stage, int game)
    {
        return false;
    }

    public virtual int FreeTrialGamesCount(int chapter, int stage){
        // The default count comes from the remote misc config, so every stage uses the same value
        // unless overridden.
        return Singleton<GiftConfigCache>.Instance.RemoteConfig.misc_config.free_trial_unlock_levels;
    }

}
