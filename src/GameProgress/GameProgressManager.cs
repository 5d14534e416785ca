/*
 * Keeps one game's progress record in PlayerPrefs as JSON. The constructor loads the record before
 * any query can run, using a key built from the game name. The query methods pass straight through
 * to the loaded GameProgress object. Each change method except DidFinishGame with shouldSave false
 * writes the whole object back and flushes PlayerPrefs at once.
 */
using System;
using System.Text;
using LitJson;
using UnityEngine;

namespace GameProgress {
    /// <summary>
    /// 负责游戏进度的保存和读取
    /// </summary>
    public class GameProgressManager {
        /// <summary>
        /// Only used to build the PlayerPrefs key, so two managers created with the same name read
        /// and overwrite the same saved record.
        /// </summary>
        private string mGameName;
        public GameProgress progress;

        public GameProgressManager (string gameName) {
            mGameName = gameName;
            mLoadLocalSaveProgress ();
        }

        private string mLocalProgressDatKey () {
            // Example: a game name of "abc" gives the key "abc_game_progress_key".
            return string.Format ("{0}_game_progress_key", mGameName);

        }

        private void mLoadLocalSaveProgress () {
            string progressJsonString = PlayerPrefs.GetString (mLocalProgressDatKey (), null);
            // No saved entry, or an empty one, starts a fresh GameProgress instead of
            // deserializing.
            if (string.IsNullOrEmpty (progressJsonString)) {
                progress = new GameProgress ();
            } else {
                progress = JsonMapper.ToObject<GameProgress> (progressJsonString);
            }
        }

        public void SaveCurrentProgress () {
            // The full progress object is serialized each time, so nothing is stored between saves
            // except the latest snapshot.
            string jsonString = JsonMapper.ToJson (progress);
            PlayerPrefs.SetString (mLocalProgressDatKey (), jsonString);
            // Save forces the write to storage now rather than leaving it until the application
            // quits.
            PlayerPrefs.Save ();
        }

        /// <summary>
        /// 获取某一个游戏的状态
        /// </summary>
        /// <param name="stage">章节索引</param>
        /// <param name="game">游戏索引</param>
        /// <returns>游戏结果</returns>
        public GameCompleteState GameState (int stage, int game) {
            return progress.GameState (stage, game);
        }

        /// <summary>
        /// 该章节索引的上一次进入游戏的索引
        /// </summary>
        /// <param name="stage">章节索引</param>
        /// <returns>游戏在该章节中的索引，如果从来没有进入过游戏，则返回-1</returns>
        public int LastPlayedGame (int stage) {
            return progress.GetStageProgress (stage).LastPlayedGame;
        }

        public bool IsFreeTrialGame (int stage, int game) {
            return progress.GetStageProgress (stage).IsFreeTrialGame (game);
        }

        /// <summary>
        /// 将该章节永久解锁，并保存
        /// </summary>
        /// <param name="stage">Index.</param>
        /// <param name="isFreeTrialStage">If set to <c>true</c> is free trial stage.</param>
        /// <param name="freeTrialGamesCount">Free trial games count.</param>
        public void UnlockStagePermanently (int stage, bool isFreeTrialStage = false, int freeTrialGamesCount = 5) {
            // The leading true marks the unlock as permanent, while UnlockStage below passes false
            // with no free-trial games.
            progress.GetStageProgress (stage).Unlock (true, isFreeTrialStage, freeTrialGamesCount);
            SaveCurrentProgress ();
        }

        public void UnlockStage (int stage) {
            progress.GetStageProgress (stage).Unlock (false, false, 0);
            SaveCurrentProgress ();
        }
        /// <summary>
        /// 完成一个游戏
        /// </summary>
        /// <param name="stage">章节索引</param>
        /// <param name="game">游戏索引</param>
        public void DidFinishGame (int stage, int game, bool shouldSave = true) {
            progress.DidFinishGame (stage, game);
            // Passing false lets a caller finish several games and then call SaveCurrentProgress
            // once.
            if (shouldSave)
                SaveCurrentProgress ();
        }

/// <summary>
/// 检查若干个关卡之前的最后一关都已经完成，否则将该关之后的游戏进度全部重置，以确保之前的游戏都能玩到
/// </summary>
/// <param name="maxContinuousFinishedStageIndex">需要检查最后一关是否完成的关卡的判断</param>
        public void FixGameProgress (int maxContinuousFinishedStageIndex) {
            // The reset or fixed state is written back straight away, so a restart cannot reload
            // the state from before the fix.
            progress.FixGameProgress (maxContinuousFinishedStageIndex);
            SaveCurrentProgress ();
        }

        public void ClearProgress () {
            progress.ClearProgress ();
            SaveCurrentProgress ();
        }

    }
}
