using UnityEngine;
using System;

public class HintDataManager : Singleton<HintDataManager>
{
    private int m_CurrentFreeHintCount;

    private const string kFreeHintCountKey = "car_puzzle_common_hints_key";

    public event Action<int> HintsDidUpdate;

    public HintDataManager()
    {
        mLoadLoacalData();
    }

    public int CurrentFreeHintCount()
    {
        return m_CurrentFreeHintCount;
    }

    private void mLoadLoacalData()
    {
        m_CurrentFreeHintCount = PlayerPrefs.GetInt(kFreeHintCountKey, 0);
        Debug.Log("当前的Hint：" + m_CurrentFreeHintCount);
    }

    public bool CanUseVipHint()
    {
        return PurchaseManager.Instance.Is_Vip;
    }

    public bool CanUseFreeHint()
    {
        return m_CurrentFreeHintCount > 0;
    }

    public bool CanUseHintByCoins(HintUsageModel model)
    {
        return InstanceHolder.CoinManager.Coins >= InstanceHolder.CoinManager.HintPrice(model);
    }

    public void UseVipHint(HintUsageModel model)
    {
        InstanceHolder.CoinManager.DidUseHint(model);
        TaskEvent.TaskEventDispatcher.DidUseHint(model.Game);
        CarPuzzlesBehaviorEventsHelper.LogDidUseHintSuccess(model.Game.ToGameName(), "vip", 0);
        Singleton<EventLogger>.Instance.LogEvent("use_hint", "times", string.Format(model.GameplayType == UserCoinManager.GameplayTypeForCoin.Daily ? "daily_puzzle_{0}_hint_vip" : "{0}_hint_vip", model.Game.ToGameName()));
    }

    public void UseFreeHint(HintUsageModel model)
    {
        if (!CanUseVipHint() && CanUseFreeHint())
        {
            DeductFreeHint();
            InstanceHolder.CoinManager.DidUseHint(model);
            TaskEvent.TaskEventDispatcher.DidUseHint(model.Game);
            CarPuzzlesBehaviorEventsHelper.LogDidUseHintSuccess(model.Game.ToGameName(), "free", 0);
            Singleton<EventLogger>.Instance.LogEvent("use_hint", "times", string.Format(model.GameplayType == UserCoinManager.GameplayTypeForCoin.Daily ? "daily_puzzle_{0}_hint_free" : "{0}_hint_free", model.Game.ToGameName()));
        }
    }

    public int HintPriceForCoins(HintUsageModel model)
    {
        return InstanceHolder.CoinManager.HintPrice(model);
    }

    public void UseHintByCoins(HintUsageModel model)
    {
        if (!CanUseVipHint() && !CanUseFreeHint() && CanUseHintByCoins(model))
        {
            var price = InstanceHolder.CoinManager.HintPrice(model);
            InstanceHolder.CoinManager.DecreaseCoins(price);
            InstanceHolder.CoinManager.DidUseHint(model);
            TaskEvent.TaskEventDispatcher.DidUseHint(model.Game);
            CarPuzzlesBehaviorEventsHelper.LogDidUseHintSuccess(model.Game.ToGameName(), "coins", price);
            Singleton<EventLogger>.Instance.LogEvent("use_hint", "times", string.Format(model.GameplayType == UserCoinManager.GameplayTypeForCoin.Daily ? "daily_puzzle_{0}_hint_{1}" : "{0}_hint_{1}", model.Game.ToGameName(), price));
        }
    }

    public void UseHintByVideo(HintUsageModel model)
    {
        InstanceHolder.CoinManager.DidUseHint(model);
        TaskEvent.TaskEventDispatcher.DidUseHint(model.Game);
        CarPuzzlesBehaviorEventsHelper.LogDidUseHintSuccess(model.Game.ToGameName(), "video", 0);
        Singleton<EventLogger>.Instance.LogEvent("use_hint", "times", string.Format(model.GameplayType == UserCoinManager.GameplayTypeForCoin.Daily ? "daily_puzzle_{0}_hint_video" : "{0}_hint_video", model.Game.ToGameName()));
    }

    public void GameDidPass(HintUsageModel model)
    {
        InstanceHolder.CoinManager.ResetHintPriceAfterLevelPassed(model);
    }

    public void AddFreeHints(int hints)
    {
        if (hints > 0)
        {
            m_CurrentFreeHintCount += hints;
            if (HintsDidUpdate != null)
            {
                HintsDidUpdate(m_CurrentFreeHintCount);
            }
            PlayerPrefs.SetInt(kFreeHintCountKey, m_CurrentFreeHintCount);
            PlayerPrefs.Save();
        }
    }

    public void DeductFreeHint(int hint = 1)
    {
        if (m_CurrentFreeHintCount > 0)
        {
            m_CurrentFreeHintCount--;
            if (HintsDidUpdate != null)
            {
                HintsDidUpdate(m_CurrentFreeHintCount);
            }
            PlayerPrefs.SetInt(kFreeHintCountKey, m_CurrentFreeHintCount);
            PlayerPrefs.Save();
        }
    }
}
