/*
 * Decides whether an additional puzzle game is still locked, using a remote on/off value, VIP
 * status, a saved coin purchase and the total games finished across the slide-car, plumber and
 * connect modes. Unlock thresholds come from a comma-separated remote list, indexed by the game's
 * position and clamped to the last entry, with a built-in list as fallback. Coin unlocks are saved
 * as one bool preference per game serial and announced through GameMarkedUnlockedByCoinEvent.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;
using SlideCarGame;
using PlumberGame;
using ConnectGame;

public class GamesLockManager : MonoSingleton<GamesLockManager> {

    /// <summary>
    /// Fallback thresholds, in finished-game counts, used when the remote list is missing, empty or
    /// fails to parse.
    /// </summary>
    private List<int> m_DefaultUnlockCondition = new List<int>() {50,100,150};
    
    public event Action<LetMeOutGameSerial> GameMarkedUnlockedByCoinEvent;

    public bool IsAdditionalGameLocked(LetMeOutGameSerial gameSerial) {
        var relativeSerial = GameSerialToIndex(gameSerial)-1;
        var lockMsg = GiftClient.GiftConfigCache.Instance.RemoteConfig.misc_config.new_game_appear_level_limited;
        // A positive remote value turns the lock off entirely; only zero or below goes on to the
        // threshold checks.
        if (lockMsg <= 0) {
            //获取解锁信息
            var conditions = GetUnlockConditions();
            //限制最大条件值，防止索引越界
            var relativeCondition = Mathf.Min(relativeSerial, conditions.Count - 1);
            var unLockConditions = conditions[relativeCondition];
            if (PurchaseManager.Instance.Is_Vip) {
                return false;
            }
            //通过代币解锁，如果解锁了则不再锁定
            if (IsGameUnlockedByCoins(gameSerial)) {
                return false;
            }
            var slideCarFinishedCount = SlideCarGameProgressManager.Instance.TotalFinishedGames();
            var plumberFinishedCount = PlumberGameProgressManager.Instance.TotalFinishedGames();
            var connectFinishedCount = ConnectGameProgressManager.Instance.TotalFinishedGames();
            // Example with the default list: LineLink maps to 2, relative index 1, threshold 100;
            // with 40 slide-car, 30 plumber and 20 connect games finished, 90 < 100 keeps it
            // locked.
            return slideCarFinishedCount + plumberFinishedCount + connectFinishedCount < unLockConditions;
        }
        return false;
    }

    private int GameSerialToIndex(LetMeOutGameSerial gameSerial)
    {
        var gameSerial2Index = new Dictionary<LetMeOutGameSerial, int>();
        gameSerial2Index.Add(LetMeOutGameSerial.SlideCarGame, 1);
        gameSerial2Index.Add(LetMeOutGameSerial.LineLink, 2);

        if (gameSerial2Index.ContainsKey(gameSerial))
        {
            return gameSerial2Index[gameSerial];
        }
        // Any serial not in the table counts as the first game and shares SlideCarGame's
        // threshold.
        return 1;
    }

    public int UnLockAdditionalGameNeedGameCount(LetMeOutGameSerial gameSerial) {
        var relativeSerial = GameSerialToIndex(gameSerial)-1;
        //获取解锁信息
        var conditions = GetUnlockConditions();
        //限制最大条件值，防止索引越界
        var relativeCondition = Mathf.Min(relativeSerial, conditions.Count - 1);
        var unLockConditions = conditions[relativeCondition];
        return unLockConditions;
    }
    private List<int> GetUnlockConditions()
    {
        var gameConfig = GiftClient.GiftConfigCache.Instance.RemoteConfig.misc_config;
        if (gameConfig != null && !string.IsNullOrEmpty(gameConfig.new_game_unlock_level_limited))
        {
            var levelstr = gameConfig.new_game_unlock_level_limited;
            try
            {
                // Any entry that int.Parse rejects, including the empty one in "50,,100", throws
                // and falls back to the whole default list. A non-empty string always splits into
                // at least one entry, so callers' clamped index stays valid.
                List<int> gameConditions = new List<int>(Array.ConvertAll(levelstr.Split(','), int.Parse));
                return gameConditions;
            }
            catch(System.Exception)
            {
                return m_DefaultUnlockCondition;
            }
        }
        return m_DefaultUnlockCondition;
    }

    public void MarkGameUnlockedByCoins(LetMeOutGameSerial gameSerial) {
        var key = GameUnlcokedStatusKey(gameSerial);
        // The value is saved before the event fires, so handlers that call IsGameUnlockedByCoins
        // already see true.
        AdvancedPlayerPrefs.Save(key, true);
        if (GameMarkedUnlockedByCoinEvent != null) GameMarkedUnlockedByCoinEvent(gameSerial);
    }
    
    public bool IsGameUnlockedByCoins(LetMeOutGameSerial gameSerial) {
        var key = GameUnlcokedStatusKey(gameSerial);
        return AdvancedPlayerPrefs.GetValue(key, false);
    }

    string GameUnlcokedStatusKey(LetMeOutGameSerial gameSerial) {
        return string.Format("game_{0}_unlocked_by_coin_key", gameSerial.ToString());
    }
}
