// Stand-in for the XiEventSystem behaviour-analytics SDK. There is no analytics service here:
// each tracked event is written to the log by name.

using UnityEngine;

namespace XiEventSystem
{
    /// <summary>
    /// One behaviour event; unset fields keep their defaults.
    /// </summary>
    public class XiBehaviorEventModel
    {
        public string event_name;
        public string game;
        public string type;
        public string action;
        public string from;
        public string by;
        public string result;
        public string period;
        public string currency_code;
        public string user_mode;
        public string ad_platform;
        public string placement_id;
        public string where;
        public string chapter;
        public int coins_reward;
        public int hint_acount;
        public int watch_tips_count;
        public int game_level;
        public int use_hint;
        public int consume_coins;
        public int coins_count;
        public int stage;
        public int difficulty;
        public int hint_reward;
        public int use_time;
        public int times;
        public float chest_process;
        public double price;
        public bool load_result;
        public bool get_reward;
    }

    public class XiEventTracker
    {
        private static XiEventTracker s_Instance;

        public static XiEventTracker Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new XiEventTracker();
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// Tracks the event under eventName, or under the model's event_name when none is given.
        /// </summary>
        public void TrackBehaviorEvent(XiBehaviorEventModel model, string eventName = null)
        {
            Debug.Log("XiEvent: " + (eventName ?? model.event_name));
        }
    }
}
