using UnityEngine;
using System.Collections.Generic;
using System;
using GiftClient;
public class OpenChestManager : Singleton<OpenChestManager> {
    private static string CarPuzzleChestOpenedTimeKey = "CarPuzzleChestOpenedTimeKey";
    private static string CarPuzzleGamesPlayedForCurrentChestKey = "CarPuzzleGamesPlayedForCurrentChestKey";

    private int OpenChestNum;

    private List<int> mOpenChestGamesConfigCache;    

    private int mGamePlayedForCurrentChest;

    private List<int> mGamesNeedsForOpenChest
    {
        get {
            if (mOpenChestGamesConfigCache == null)
            {
                mOpenChestGamesConfigCache = Singleton<GiftConfigCache>.Instance.RemoteConfig.misc_config.GamesNeededForOpenChest();
            }
            if (mOpenChestGamesConfigCache == null || mOpenChestGamesConfigCache.Count == 0)
            {
                return new List<int>(){2, 4, 6, 8, 10};
            }

            return mOpenChestGamesConfigCache;
        }
    }

    public int GamePlayedForCurrentChest
    {
        get
        {
            return mGamePlayedForCurrentChest;
        }
    }

    public float CurrentOpenChestProgress {
        get {
            return GamePlayedForCurrentChest * 1.0f / GamesNeededForOpeningCurrentChest;
        }
    }

    public int GamesNeededForOpeningCurrentChest {
        get {
            return mGamesNeedsForOpenChest[Math.Min(OpenChestNum, mGamesNeedsForOpenChest.Count - 1)];
        }
    }

    public OpenChestManager()
    {
        mLoadLocalData();
    }
    private void mLoadLocalData() {
        OpenChestNum = PlayerPrefs.GetInt(CarPuzzleChestOpenedTimeKey);
        mGamePlayedForCurrentChest = PlayerPrefs.GetInt(CarPuzzleGamesPlayedForCurrentChestKey);
    }

    public void DidFinishGameForCurrentChest()
    {
        ++mGamePlayedForCurrentChest;
        PlayerPrefs.SetInt(CarPuzzleGamesPlayedForCurrentChestKey, mGamePlayedForCurrentChest);
    }
    
    public void DidOpenChest()
    {
        ++OpenChestNum;
        mGamePlayedForCurrentChest = 0;
        PlayerPrefs.SetInt(CarPuzzleChestOpenedTimeKey, OpenChestNum);
        PlayerPrefs.SetInt(CarPuzzleGamesPlayedForCurrentChestKey, mGamePlayedForCurrentChest);
    }
    
    public int NormalLevelChestRewardCoins()
    {
        return InstanceHolder.CoinManager.GetNormalLevelChestReward();
    }

    public int DailyLevelChestRewardCoins()
    {
        return InstanceHolder.CoinManager.GetDailyPuzzleChestReward();
    }

    public void EarnRewardCoins(int reward, string reason)
    {
        InstanceHolder.CoinManager.IncreaseCoins(reward, reason);
    }
}
