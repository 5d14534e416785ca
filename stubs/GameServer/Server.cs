// Stand-in for the game's server (the service GiftClient talks to): a small HTTP server on the loopback
// address answering each client operation's path from the request and the records it keeps. Plain: no
// store behind it, so purchase receipts are never verified and never credited.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LitJson;

namespace GameServerStandIn
{
    public static class Server
    {
        private static HttpListener s_Listener;
        private static Thread s_Thread;
        private static ServerSettings s_Settings;
        private static ServerState s_State;
        private static string s_StateFile;

        /// <summary>
        /// Starts answering on http://127.0.0.1:port/ (port 0 = a free one) and returns that base URL
        /// (without the trailing slash), the value for GIFT_SERVER_URL. A named state file keeps the
        /// records between runs; settings (default: new ServerSettings()) shape its answers.
        /// </summary>
        public static string Start(int port, ServerSettings settings)
        {
            return Start(port, null, settings);
        }

        public static string Start(int port = 0, string stateFile = null, ServerSettings settings = null)
        {
            Stop();
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            s_Settings = settings ?? new ServerSettings();
            s_StateFile = stateFile;
            s_State = ServerState.Load(stateFile);
            string url = "http://127.0.0.1:" + port;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            s_Listener = listener;
            s_Thread = new Thread(() => Serve(listener)) { IsBackground = true, Name = "GameServerStandIn" };
            s_Thread.Start();
            return url;
        }

        public static void Stop()
        {
            if (s_Listener != null)
            {
                s_Listener.Close();
                s_Listener = null;
            }
            if (s_Thread != null)
            {
                s_Thread.Join(2000);
                s_Thread = null;
            }
        }

        private static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                int status = 200;
                JsonData answer;
                try
                {
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    JsonData input = string.IsNullOrEmpty(body) ? Json.Object() : JsonMapper.ToObject(body);
                    answer = Handle(context.Request.Url.AbsolutePath, context.Request.QueryString["check_only"],
                                    context.Request.Headers["X-Device-Id"], input, out status);
                }
                catch (Exception e)
                {
                    status = e is JsonException ? 400 : 500;
                    answer = Error(e.Message);
                }
                try
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJson());
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private static JsonData Error(string message)
        {
            JsonData error = Json.Object();
            error["error"] = message;
            return error;
        }

        private static long NowMilliseconds()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        private static JsonData Handle(string path, string checkOnly, string deviceId, JsonData input, out int status)
        {
            status = 200;
            if (string.IsNullOrEmpty(deviceId))
            {
                status = 400;
                return Error("no X-Device-Id header");
            }
            UserRecord user = s_State.FindByDevice(deviceId);
            JsonData userIn = Json.Has(input, "user") ? input["user"] : null;

            if (path == "/api/login")
            {
                string action = Json.Str(input, "action");
                if (action != "sign_in" && action != "modify_user_type")
                {
                    status = 400;
                    return Error("unknown action " + action);
                }
                if (user == null)
                {
                    user = new UserRecord
                    {
                        device_id = deviceId,
                        user_id = (s_State.next_user_id++).ToString(),
                        ut = s_Settings.new_user_ut,
                        coins = s_Settings.starting_coins
                    };
                    s_State.users.Add(user);
                }
                JsonData answer = Json.Object();
                if (action == "sign_in")
                {
                    ApplyUserFields(user, userIn);
                    answer["utc_time"] = NowMilliseconds();
                }
                else if (Json.Str(userIn, "ut") != null)
                {
                    user.ut = Json.Str(userIn, "ut");
                }
                s_State.Save(s_StateFile);
                answer["user"] = user.ToClient();
                answer["remote_config"] = s_Settings.RemoteConfig();
                return answer;
            }
            if (path == "/api/time")
            {
                JsonData time = Json.Object();
                time["utc_time"] = NowMilliseconds();
                return time;
            }
            if (user == null)
            {
                status = 401;
                return Error("not signed in");
            }

            JsonData result = Json.Object();
            switch (path)
            {
                case "/api/coins/deduct":
                {
                    long cost = Json.Long(input, "cost_coins");
                    if (cost < 0 || cost > user.coins)
                    {
                        status = 400;
                        return Error("cannot deduct " + cost + " of " + user.coins + " coins");
                    }
                    user.coins -= cost;
                    break;
                }
                case "/api/coins/watch_video":
                {
                    long reward = Json.Long(input, "game_reward");
                    if (reward < 0)
                    {
                        status = 400;
                        return Error("negative reward");
                    }
                    user.coins += reward;
                    break;
                }
                case "/api/iap/commit":
                    // There is no store to ask: no receipt can be verified, so nothing is credited.
                    status = 402;
                    return Error("receipt not verified: the stand-in server has no store");
                case "/api/user/update":
                    if (Json.Str(input, "action") != "update_user")
                    {
                        status = 400;
                        return Error("unknown action");
                    }
                    ApplyUserFields(user, userIn);
                    break;
                case "/api/user/data/upload":
                    user.data = Json.Has(input, "data") ? input["data"].ToJson() : null;
                    break;
                case "/api/user/data/get":
                    result["data"] = user.data == null ? null : JsonMapper.ToObject(user.data);
                    return result;
                case "/api/cards/refresh":
                    result["available_currency_list"] = Json.From(s_Settings.available_currency_list);
                    result["available_card_type_list"] = Json.From(s_Settings.available_card_type_list);
                    result["card_list"] = CardList();
                    result["wallet"] = Wallet(user);
                    return result;
                case "/api/cards/redeem":
                {
                    CardOffer offer = s_Settings.card_offers.Find(o => o.card_type == Json.Str(input, "card_type")
                                                                     && o.worth == Json.Str(input, "worth")
                                                                     && o.currency == Json.Str(input, "currency"));
                    if (offer == null)
                    {
                        status = 404;
                        return Error("no such card");
                    }
                    if (offer.coins_cost > user.coins)
                    {
                        status = 400;
                        return Error("not enough coins");
                    }
                    user.coins -= offer.coins_cost;
                    int timestamp = (int)(NowMilliseconds() / 1000);
                    foreach (WalletCard held in user.wallet)
                    {
                        timestamp = Math.Max(timestamp, held.card_timestamp + 1);
                    }
                    user.wallet.Add(new WalletCard
                    {
                        currency = offer.currency,
                        worth = offer.worth,
                        card_type = offer.card_type,
                        card_timestamp = timestamp,
                        redeemed_at = NowMilliseconds(),
                        status = "pending",
                        claim_code = ""
                    });
                    s_State.Save(s_StateFile);
                    result["user"] = user.ToClient();
                    result["card_list"] = CardList();
                    result["wallet"] = Wallet(user);
                    return result;
                }
                case "/api/cards/code":
                {
                    long timestamp = Json.Long(input, "card_timestamp");
                    WalletCard card = user.wallet.Find(c => c.card_timestamp == timestamp);
                    if (card == null)
                    {
                        status = 404;
                        return Error("no such card in the wallet");
                    }
                    return CardToClient(card);
                }
                case "/api/event/feeds":
                {
                    JsonData events = Json.Array();
                    foreach (GameEvent gameEvent in s_Settings.events)
                    {
                        events.Add(Json.From(gameEvent));
                    }
                    result["events"] = events;
                    return result;
                }
                case "/api/event/update_score":
                {
                    string eventKey = EventKey(Json.Str(input, "event_id"), Json.Str(input, "sub_event_id"));
                    if (eventKey == null)
                    {
                        status = 404;
                        return Error("no such event");
                    }
                    ScoreRecord score = s_State.scores.Find(s => s.event_key == eventKey && s.user_id == user.user_id);
                    if (score == null)
                    {
                        score = new ScoreRecord { event_key = eventKey, user_id = user.user_id };
                        s_State.scores.Add(score);
                    }
                    score.score_number_part = Json.Str(input, "score_number_part");
                    score.score_unit_part = Json.Str(input, "score_unit_part");
                    break;
                }
                default:
                {
                    string[] parts = path.Split('/');
                    if (path.StartsWith("/api/event/info/") && (parts.Length == 5 || parts.Length == 6))
                    {
                        GameEvent gameEvent = s_Settings.events.Find(e => e.event_id == Uri.UnescapeDataString(parts[4]));
                        if (gameEvent == null || (parts.Length == 6 && !gameEvent.sub_event_ids.Contains(Uri.UnescapeDataString(parts[5]))))
                        {
                            status = 404;
                            return Error("no such event");
                        }
                        result["event"] = Json.From(gameEvent);
                        return result;
                    }
                    if (path.StartsWith("/api/event/leaderboard/") && (parts.Length == 5 || parts.Length == 6))
                    {
                        string eventKey = EventKey(Uri.UnescapeDataString(parts[4]), parts.Length == 6 ? Uri.UnescapeDataString(parts[5]) : null);
                        if (eventKey == null)
                        {
                            status = 404;
                            return Error("no such event");
                        }
                        JsonData board = Json.Array();
                        foreach (ScoreRecord score in s_State.scores.FindAll(s => s.event_key == eventKey))
                        {
                            board.Add(Json.From(score));
                        }
                        result["leader_board"] = board;
                        return result;
                    }
                    status = 404;
                    return Error("no operation at " + path);
                }
            }
            s_State.Save(s_StateFile);
            result["user"] = user.ToClient();
            return result;
        }

        private static void ApplyUserFields(UserRecord user, JsonData userIn)
        {
            if (userIn == null)
            {
                return;
            }
            user.category = Json.Str(userIn, "category") ?? user.category;
            user.campaign_id = Json.Str(userIn, "campaign_id") ?? user.campaign_id;
            user.af_channel = Json.Str(userIn, "af_channel") ?? user.af_channel;
            user.media_source = Json.Str(userIn, "media_source") ?? user.media_source;
            user.custom_group = Json.Str(userIn, "custom_group") ?? user.custom_group;
            user.user_name = Json.Str(userIn, "user_name") ?? user.user_name;
            user.email = Json.Str(userIn, "email") ?? user.email;
            if (Json.Has(userIn, "vip_user"))
            {
                user.vip_user = (int)Json.Long(userIn, "vip_user");
            }
        }

        /// <summary>The key scores are kept under, or null when the server runs no such event.</summary>
        private static string EventKey(string eventId, string subEventId)
        {
            if (eventId == null || !s_Settings.events.Exists(e => e.event_id == eventId))
            {
                return null;
            }
            return subEventId == null ? eventId : eventId + "/" + subEventId;
        }

        private static JsonData CardList()
        {
            JsonData list = Json.Array();
            foreach (CardOffer offer in s_Settings.card_offers)
            {
                JsonData card = Json.Object();
                card["card_type"] = offer.card_type;
                card["worth"] = offer.worth;
                card["currency"] = offer.currency;
                list.Add(card);
            }
            return list;
        }

        private static JsonData Wallet(UserRecord user)
        {
            JsonData list = Json.Array();
            foreach (WalletCard card in user.wallet)
            {
                list.Add(CardToClient(card));
            }
            return list;
        }

        private static JsonData CardToClient(WalletCard card)
        {
            long remain = card.redeemed_at / 1000 + s_Settings.card_cool_down_seconds - NowMilliseconds() / 1000;
            JsonData item = Json.Object();
            item["currency"] = card.currency;
            item["worth"] = card.worth;
            item["card_type"] = card.card_type;
            item["card_timestamp"] = card.card_timestamp;
            item["cool_down_remain_time"] = (int)Math.Max(0, remain);
            item["status"] = card.status;
            item["claim_code"] = card.claim_code;
            return item;
        }
    }
}
