/*
 * Tracks per-stage puzzle progress: each StageProgress stores star results keyed by game index as
 * a string plus the highest reachable game, and GameProgress maps stage numbers, also as strings,
 * to StageProgress objects that it creates on demand. FixGameProgress repairs stages after the
 * last fully finished one by keeping only the unbroken run of results from game 0; stages further
 * on are wiped unless permanently unlocked, in which case they are repaired instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameProgress
{
	[Serializable]
	public class StageProgress
	{
		public Dictionary<string, int> GameStarResult = new Dictionary<string, int>();

		public int LastPlayedGame = -1;
		public int MaxPlayableGame = -1;
		public bool isUnlockPermanently = false;
        public bool m_IsFreeTrialStage = false;
        public int m_FreeTrialGamesCount = 0;

        /// <summary>
        /// Returns -1 when no result is stored, so callers can tell a game never finished from one
        /// with a stored 0.
        /// </summary>
        public int StarsReward(int game)
		{
			string key = game.ToString();
			int stars;
			if (GameStarResult.TryGetValue(key, out stars)) {
				return stars;
			} else {
				return -1;
			}
		}

		public GameCompleteState GameState(int game)
		{
			// Any game up to MaxPlayableGame counts as reachable. A reachable game without a
			// positive star result is reported as playing, not played.
			if (MaxPlayableGame >= game)
			{
				return StarsReward(game) > 0 ? GameCompleteState.played : GameCompleteState.playing;
			} else {
				return GameCompleteState.future_play;
			}
		}

        /// <summary>
        /// True only for indexes 0 to m_FreeTrialGamesCount - 1 of a free-trial stage; with a count
        /// of 3, games 0, 1 and 2 qualify.
        /// </summary>
        public bool IsFreeTrialGame(int game)
        {
            return game >= 0 && m_IsFreeTrialStage && game < m_FreeTrialGamesCount;
        }

        public void Unlock(bool permanently, bool isFreeTrialStage, int freeTrialGamesCount)
		{
			// Once set, the permanent flag stays set; a later non-permanent unlock cannot clear
			// it.
			isUnlockPermanently = isUnlockPermanently || permanently;
            m_IsFreeTrialStage = isFreeTrialStage;
            if (isFreeTrialStage) {
                m_IsFreeTrialStage = isFreeTrialStage;
                m_FreeTrialGamesCount = freeTrialGamesCount;
                // Makes every trial game reachable at once: a count of 3 raises MaxPlayableGame to
                // at least 2 and never lowers it.
                MaxPlayableGame = Math.Max(freeTrialGamesCount - 1, MaxPlayableGame);
            } else {
                MaxPlayableGame = Math.Max(0, MaxPlayableGame);
            }
			LastPlayedGame = Math.Max(-1, LastPlayedGame);
		}

		public void DidFinishGame(int game, int starCount)
		{
			// Opens the next game, so finishing game 4 makes game 5 playable; zero or negative
			// stars change nothing.
			if (starCount > 0) {
				LastPlayedGame = game;
				MaxPlayableGame = Math.Max(game + 1, MaxPlayableGame);
				GameStarResult[game.ToString()] = starCount;
			}
		}

		public int PlayedGameCount()
		{
			int count = 0;
			foreach(KeyValuePair<string, int> kv in GameStarResult)
			{
				int v = kv.Value;
				if (v > 0) {
					count++;
				}
			}
			return count;
		}

		public void FixProgress() {
			Dictionary<string, int> fixKV = new Dictionary<string, int>();
			// Walks keys "0", "1" and so on until the first missing index, dropping results after
			// the gap. Keys 0, 1 and 3 with stars keep 0 and 1, giving MaxPlayableGame 2 and
			// LastPlayedGame 1.
			for (int i = 0; i >= 0; ) {
				int v;
				string k = i.ToString();
				if (GameStarResult.TryGetValue(k, out v)) {
					fixKV[k] = v;
					if (v > 0) {
						MaxPlayableGame = i + 1;
						// Ends on the last finished game of the kept run.
						LastPlayedGame = i;
					}
					i++;
				} else {
					i = -1;
				}
			}
			// An empty kept run on a permanently unlocked stage still leaves game 0 playable.
			if (isUnlockPermanently && fixKV.Count == 0) {
				MaxPlayableGame = 0;
				LastPlayedGame = -1;
			}
            // Re-applies the trial unlock so trial games stay reachable after the repair.
            if (m_IsFreeTrialStage && m_FreeTrialGamesCount > 0) {
                Unlock(true, m_IsFreeTrialStage, m_FreeTrialGamesCount);
            }
			GameStarResult = fixKV;
		}

		public void	ClearProgress() {
			if (!isUnlockPermanently) {
				LastPlayedGame = -1;
				MaxPlayableGame = -1;
				GameStarResult = new Dictionary<string, int>();
			} else {
				FixProgress();
			}
		}
	}

	[Serializable]
	public class GameProgress
	{
		public Dictionary<string, StageProgress> StageProgresses = new Dictionary<string, StageProgress>();

		/// <summary>
		/// A missing stage is created and stored, so even queries such as GameState add entries.
		/// </summary>
		public StageProgress GetStageProgress(int stage)
		{
			StageProgress stageProgress = null;
			string k = stage.ToString();
			StageProgresses.TryGetValue(k, out stageProgress);
			if (stageProgress == null) {
				stageProgress = new StageProgress();
				StageProgresses[k] = stageProgress;
			}
			return stageProgress;
		}

		public int PlayedGameCountInStage(int stage)
		{
			var stageProgress = GetStageProgress(stage);
			return stageProgress.PlayedGameCount();
		}

		public GameCompleteState GameState(int stage, int game)
		{
			var stageProgress = GetStageProgress(stage);
			return stageProgress.GameState(game);
		}
			
		/// <summary>
		/// Always records 3 stars.
		/// </summary>
		public void DidFinishGame(int stage, int game)
		{
			var stageProgress = GetStageProgress(stage);
			stageProgress.DidFinishGame(game, 3);
		}

		/// <summary>
		/// Stages up to the given index are left alone, the next one is repaired and all later ones
		/// are cleared; with index 2, stage 3 is fixed and stage 4 onward cleared. Keys are parsed
		/// with Convert.ToInt32.
		/// </summary>
		public void FixGameProgress(int maxContinuousFinishedStageIndex) {
			foreach(KeyValuePair<string, StageProgress> kv in StageProgresses)
			{
				int s = Convert.ToInt32(kv.Key);
				if (s <= maxContinuousFinishedStageIndex) {
					continue;
				}
				if (s == maxContinuousFinishedStageIndex + 1) {
					kv.Value.FixProgress();
				} else {
					kv.Value.ClearProgress();
				}
			}
		}

		public void	ClearProgress() {
			foreach(KeyValuePair<string, StageProgress> kv in StageProgresses)
			{
				kv.Value.ClearProgress();
			}
		}
	}
}
