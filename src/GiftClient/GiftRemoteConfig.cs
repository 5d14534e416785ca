using System;
using System.Collections.Generic;

namespace GiftClient
{
    /// <summary>
    /// The remote config the server sends at sign-in. Unset fields keep the defaults below.
    /// </summary>
    public class GiftRemoteConfig
    {
        public GiftIAPConfig iap_config = new GiftIAPConfig();
        public GiftMiscConfig misc_config = new GiftMiscConfig();
        public GiftSwitchersConfig switchers_config = new GiftSwitchersConfig();
        public GiftBonusConfig bonus_config = new GiftBonusConfig();
    }

    /// <summary>
    /// Null lists make the shop fall back to its bundled list (PurchasData/PurchaseLocalData).
    /// </summary>
    public class GiftIAPConfig
    {
        public List<GiftIAPInfo> iap_list;
        public List<GiftIAPInfo> coins_iap_list;
        public List<GiftIAPInfo> gift_bag_iap_list;
    }

    public class GiftIAPInfo
    {
        public string sku;
        public double price;
        public int coins_count;
        public int hint_count;
        public int position;
    }

    public class GiftMiscConfig
    {
        public LetMeConfigInterstitialsPrivilegeConfig remove_ads_by_video;
        public LetMeConfigVIPConfig vip_config;
        /// <summary>A positive value turns every additional-game lock off.</summary>
        public int new_game_appear_level_limited;
        /// <summary>Comma list of levels, e.g. "50,100,150"; null keeps the game's defaults.</summary>
        public string new_game_unlock_level_limited;
        public int free_trial_unlock_levels = 5;
        /// <summary>Comma list of games to play for each chest, e.g. "2,4,6,8,10".</summary>
        public string open_chest_needed_games;

        /// <summary>
        /// The games to play for each chest, or null when unset or unreadable (the caller's defaults apply).
        /// </summary>
        public List<int> GamesNeededForOpenChest()
        {
            if (string.IsNullOrEmpty(open_chest_needed_games))
            {
                return null;
            }
            try
            {
                return new List<int>(Array.ConvertAll(open_chest_needed_games.Split(','), int.Parse));
            }
            catch (FormatException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
        }
    }

    public class GiftSwitchersConfig
    {
        public LetMeOutRestartInterstitialSwitcher click_replacement;
        public VideoDoubleRewardConfig get_video_double_reward;
        public GiftEnableSwitcher show_restore;
    }

    public class GiftEnableSwitcher
    {
        public bool enable;
    }

    public class GiftBonusConfig
    {
        public List<GiftTaskRewardInfo> task_reward_list;
    }

    public class GiftTaskRewardInfo
    {
        public string task_name;
        /// <summary>The task's reward string, e.g. "10,20,30" for a daily task's tiers.</summary>
        public string coins_reward;
    }

    /// <summary>
    /// Coin prices of unlocking a game, a chapter or a stage.
    /// </summary>
    public class GamePriceConfig
    {
        public int game_price;
        public int chapter_price;
        public int stage_price;
    }
}
