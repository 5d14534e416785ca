using System;
using UnityEngine;
using GiftClient;

/// <summary>
/// The player's coins, kept in PlayerPrefs; the hint price of each game, which rises with each hint
/// used until a level is passed; and the coins paid for rewarded videos, a few a day.
/// </summary>
public class UserCoinManager
{
    public enum GameTypeForCoin
    {
        Letmeout,
        Plumber,
        Fill,
        Number,
        SliderCar,
        LineLink
    }

    /// <summary>
    /// Two values under several names: 0 for a normal level, 1 for a daily puzzle (SCGamingView casts
    /// them so).
    /// </summary>
    public enum GameplayTypeForCoin
    {
        Normal = 0,
        MainGame = 0,
        Daily = 1,
        DailyChallenge = 1,
        DailyPuzzle = 1
    }

    private const string kCoinsKey = "user_coins_key";
    private const string kHintsUsedKeyFormat = "hints_used_before_pass_{0}_{1}";
    private const string kRewardVideoDayKey = "reward_video_day_key";
    private const string kRewardVideoCountKey = "reward_video_count_key";

    private const int kHintBasePrice = 20;
    private const int kHintPriceStep = 10;
    private const int kNormalLevelChestReward = 50;
    private const int kDailyPuzzleChestReward = 100;
    // Coins of the day's 1st, 2nd, ... rewarded video; none after the last.
    private static readonly int[] kVideoRewards = { 20, 30, 40, 50, 60 };

    public int Coins
    {
        get { return PlayerPrefs.GetInt(kCoinsKey, 0); }
    }

    public void IncreaseCoins(int amount, string reason)
    {
        Debug.Log("coins +" + amount + " (" + reason + ")");
        SaveCoins(Coins + amount);
    }

    public void DecreaseCoins(int amount)
    {
        SaveCoins(Math.Max(0, Coins - amount));
    }

    private void SaveCoins(int coins)
    {
        PlayerPrefs.SetInt(kCoinsKey, coins);
        PlayerPrefs.Save();
    }

    public int HintPrice(HintUsageModel model)
    {
        return kHintBasePrice + kHintPriceStep * PlayerPrefs.GetInt(HintsUsedKey(model), 0);
    }

    public void DidUseHint(HintUsageModel model)
    {
        PlayerPrefs.SetInt(HintsUsedKey(model), PlayerPrefs.GetInt(HintsUsedKey(model), 0) + 1);
        PlayerPrefs.Save();
    }

    public void ResetHintPriceAfterLevelPassed(HintUsageModel model)
    {
        PlayerPrefs.DeleteKey(HintsUsedKey(model));
        PlayerPrefs.Save();
    }

    private string HintsUsedKey(HintUsageModel model)
    {
        return string.Format(kHintsUsedKeyFormat, (int)model.Game, (int)model.GameplayType);
    }

    public GamePriceConfig GetGamePriceConfig(GameTypeForCoin gameType)
    {
        return new GamePriceConfig() { game_price = 1000, chapter_price = 500, stage_price = 200 };
    }

    public GameTypeForCoin GetCoinGameTypeFromGameSelection(GameSelectionController gameSelection)
    {
        ProgressGameSelectionController progress = gameSelection as ProgressGameSelectionController;
        return progress != null ? progress.CoinGameType : GameTypeForCoin.Letmeout;
    }

    public bool CanWatchRewardVideo()
    {
        return RewardsGotToday() < kVideoRewards.Length;
    }

    /// <summary>
    /// Coins of the next rewarded video (the last step's once the day's rewards are used up).
    /// </summary>
    public int GetReward()
    {
        return kVideoRewards[Math.Min(RewardsGotToday(), kVideoRewards.Length - 1)];
    }

    public void DidGotReward()
    {
        int got = RewardsGotToday() + 1;
        PlayerPrefs.SetString(kRewardVideoDayKey, Today());
        PlayerPrefs.SetInt(kRewardVideoCountKey, got);
        PlayerPrefs.Save();
    }

    private int RewardsGotToday()
    {
        return PlayerPrefs.GetString(kRewardVideoDayKey, string.Empty) == Today() ? PlayerPrefs.GetInt(kRewardVideoCountKey, 0) : 0;
    }

    private static string Today()
    {
        return DateTime.Now.ToString("yyyyMMdd");
    }

    public int GetNormalLevelChestReward()
    {
        return kNormalLevelChestReward;
    }

    public int GetDailyPuzzleChestReward()
    {
        return kDailyPuzzleChestReward;
    }
}

public static class GameTypeForCoinExtension
{
    // In GameTypeForCoin's order.
    private static readonly string[] s_GameNames = { "let_me_out", "plumber_pipe", "fill_one", "num_cargo", "sysavo", "line_link" };

    public static string ToGameName(this UserCoinManager.GameTypeForCoin gameType)
    {
        return s_GameNames[(int)gameType];
    }
}
