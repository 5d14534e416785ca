/*
 * Loads the lucky-draw coin reward table from a Resources JSON file through LitJson when the
 * singleton controller is constructed. It exposes the table as a list of amount-and-icon models.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

public class LuckDrawRewardCoinsItemController: Singleton<LuckDrawRewardCoinsItemController>
{
    public LuckDrawRewardCoinsModel CurrentGetRewardCoinsItem;
    public List<LuckDrawRewardCoinsModel> RewardCoinsDataList = new List<LuckDrawRewardCoinsModel>();

    public LuckDrawRewardCoinsItemController() {
        buildRewardModels();
    }

    private void buildRewardModels() {
        TextAsset textAsset = Resources.Load("LuckDrawData/let_me_out_reward_coins_config") as TextAsset;
        LuckDrawRewardCoinsConfig rewardCoinsConfigs = JsonMapper.ToObject<LuckDrawRewardCoinsConfig>(textAsset.text);
        // The empty list from the field initializer is replaced by the list that LitJson fills
        // from the RewardCoins key.
        RewardCoinsDataList = rewardCoinsConfigs.RewardCoins;
    }
}

public class LuckDrawRewardCoinsModel {
    public int RewardCoins;
    public string CoinsIcon;
}

public class LuckDrawRewardCoinsConfig
{
    public List<LuckDrawRewardCoinsModel> RewardCoins;
}
