// Stand-in for the game's server (the service GiftClient talks to): the settings it builds its answers
// from (new users' coins and type, the remote config, the gift cards it offers, the events it runs).
using System.Collections.Generic;
using LitJson;

namespace GameServerStandIn
{
    public class IapProduct
    {
        public string sku;
        public double price;
        public int coins_count;
        public int hint_count;
        public int position;
    }

    public class CardOffer
    {
        public string card_type;
        public string worth;
        public string currency;
        public long coins_cost;
    }

    public class GameEvent
    {
        public string event_id;
        public List<string> sub_event_ids = new List<string>();
    }

    public class ServerSettings
    {
        public long starting_coins = 0;
        public string new_user_ut = "default";

        // remote_config.iap_config (null lists are left out: the game then uses its bundled shop list)
        public List<IapProduct> iap_list = new List<IapProduct> { new IapProduct { sku = "subscription_vipweek", price = 3.99 } };
        public List<IapProduct> coins_iap_list;
        public List<IapProduct> gift_bag_iap_list;

        // remote_config.misc_config
        public int free_trial_unlock_levels = 5;
        public int new_game_appear_level_limited = 0;
        public string new_game_unlock_level_limited = "50,100,150";
        public string open_chest_needed_games = "2,4,6,8,10";
        public bool remove_ads_by_video = true;
        public int interstitial_imp_limit = 3;
        public int need_watch_video_times = 3;
        public int get_no_ads_time_limited = 30;
        public bool m_windows_slogan = false;
        public string m_windows_slogan_text = "";

        // remote_config.switchers_config
        public bool click_replacement = true;
        public int click_replacement_level_limit = 10;
        public string click_replacement_display_order = "1,0,0";
        public bool video_double_reward = true;
        public double video_double_reward_delay = 1.0;
        public bool show_restore = true;

        // remote_config.bonus_config: task id -> reward string
        public Dictionary<string, string> task_rewards = new Dictionary<string, string>();

        // gift cards
        public List<string> available_currency_list = new List<string> { "USD" };
        public List<string> available_card_type_list = new List<string> { "amazon" };
        public List<CardOffer> card_offers = new List<CardOffer>();
        public int card_cool_down_seconds = 72 * 3600;

        // events
        public List<GameEvent> events = new List<GameEvent>();

        public JsonData RemoteConfig()
        {
            JsonData iap = Json.Object();
            if (iap_list != null)
            {
                iap["iap_list"] = Json.From(iap_list);
            }
            if (coins_iap_list != null)
            {
                iap["coins_iap_list"] = Json.From(coins_iap_list);
            }
            if (gift_bag_iap_list != null)
            {
                iap["gift_bag_iap_list"] = Json.From(gift_bag_iap_list);
            }

            JsonData removeAds = Json.Object();
            removeAds["enable"] = remove_ads_by_video;
            removeAds["interstitial_imp_limit"] = interstitial_imp_limit;
            removeAds["need_watch_video_times"] = need_watch_video_times;
            removeAds["get_no_ads_time_limited"] = get_no_ads_time_limited;
            JsonData vip = Json.Object();
            vip["m_windows_slogan"] = m_windows_slogan;
            vip["m_windows_slogan_text"] = m_windows_slogan_text;
            JsonData misc = Json.Object();
            misc["free_trial_unlock_levels"] = free_trial_unlock_levels;
            misc["new_game_appear_level_limited"] = new_game_appear_level_limited;
            misc["new_game_unlock_level_limited"] = new_game_unlock_level_limited;
            misc["open_chest_needed_games"] = open_chest_needed_games;
            misc["remove_ads_by_video"] = removeAds;
            misc["vip_config"] = vip;

            JsonData clickReplacement = Json.Object();
            clickReplacement["enable"] = click_replacement;
            clickReplacement["game_level_limit"] = click_replacement_level_limit;
            clickReplacement["display_order"] = click_replacement_display_order;
            JsonData doubleReward = Json.Object();
            doubleReward["enable"] = video_double_reward;
            doubleReward["next_action_delay_time"] = video_double_reward_delay;
            JsonData restore = Json.Object();
            restore["enable"] = show_restore;
            JsonData switchers = Json.Object();
            switchers["click_replacement"] = clickReplacement;
            switchers["get_video_double_reward"] = doubleReward;
            switchers["show_restore"] = restore;

            JsonData rewards = Json.Array();
            foreach (KeyValuePair<string, string> pair in task_rewards)
            {
                JsonData reward = Json.Object();
                reward["task_name"] = pair.Key;
                reward["coins_reward"] = pair.Value;
                rewards.Add(reward);
            }
            JsonData bonus = Json.Object();
            bonus["task_reward_list"] = rewards;

            JsonData config = Json.Object();
            config["iap_config"] = iap;
            config["misc_config"] = misc;
            config["switchers_config"] = switchers;
            config["bonus_config"] = bonus;
            return config;
        }
    }

    internal static class Json
    {
        public static JsonData Object()
        {
            JsonData data = new JsonData();
            data.SetJsonType(JsonType.Object);
            return data;
        }

        public static JsonData Array()
        {
            JsonData data = new JsonData();
            data.SetJsonType(JsonType.Array);
            return data;
        }

        public static JsonData From(object value)
        {
            return JsonMapper.ToObject(JsonMapper.ToJson(value));
        }

        public static string Str(JsonData obj, string key)
        {
            if (!Has(obj, key))
            {
                return null;
            }
            JsonData value = obj[key];
            return value.IsString ? (string)value : value.ToJson();
        }

        public static long Long(JsonData obj, string key)
        {
            if (!Has(obj, key))
            {
                return 0;
            }
            JsonData value = obj[key];
            if (value.IsInt) return (int)value;
            if (value.IsLong) return (long)value;
            if (value.IsDouble) return (long)(double)value;
            long parsed;
            return value.IsString && long.TryParse((string)value, out parsed) ? parsed : 0;
        }

        public static bool Has(JsonData obj, string key)
        {
            return obj != null && obj.IsObject && obj.ContainsKey(key) && obj[key] != null;
        }
    }
}
