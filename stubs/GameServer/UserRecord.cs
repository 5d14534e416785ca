// Stand-in for the game's server (the service GiftClient talks to): the records it keeps (users with their
// coins, wallet cards, uploaded data; event scores), in memory and, when a file is named, in that JSON file.
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace GameServerStandIn
{
    public class WalletCard
    {
        public string currency;
        public string worth;
        public string card_type;
        public int card_timestamp;
        public long redeemed_at;
        public string status;
        public string claim_code;
    }

    public class UserRecord
    {
        public string device_id;
        public string user_id;
        public string ut;
        public long coins;
        public string category;
        public string campaign_id;
        public string af_channel;
        public string media_source;
        public string custom_group;
        public string user_name;
        public string email;
        public int vip_user;
        /// <summary>The last uploaded user data, as JSON text.</summary>
        public string data;
        public List<WalletCard> wallet = new List<WalletCard>();

        /// <summary>The user as the client sees it.</summary>
        public JsonData ToClient()
        {
            JsonData user = Json.Object();
            user["user_id"] = user_id;
            user["ut"] = ut;
            user["coins"] = coins;
            user["category"] = category;
            user["campaign_id"] = campaign_id;
            user["af_channel"] = af_channel;
            user["media_source"] = media_source;
            user["custom_group"] = custom_group;
            user["user_name"] = user_name;
            user["email"] = email;
            user["vip_user"] = vip_user;
            return user;
        }
    }

    public class ScoreRecord
    {
        public string event_key;
        public string user_id;
        public string score_number_part;
        public string score_unit_part;
    }

    public class ServerState
    {
        public int next_user_id = 10001;
        public List<UserRecord> users = new List<UserRecord>();
        public List<ScoreRecord> scores = new List<ScoreRecord>();

        public UserRecord FindByDevice(string deviceId)
        {
            return users.Find(u => u.device_id == deviceId);
        }

        public static ServerState Load(string file)
        {
            if (file == null || !File.Exists(file))
            {
                return new ServerState();
            }
            return JsonMapper.ToObject<ServerState>(File.ReadAllText(file)) ?? new ServerState();
        }

        public void Save(string file)
        {
            if (file != null)
            {
                File.WriteAllText(file, JsonMapper.ToJson(this));
            }
        }
    }
}
