/*
 * Wraps each gift-service endpoint in a static call that follows one pattern. It builds a typed
 * GiftClientRequest, fills its input or operation, and wraps the caller's callbacks. The success
 * wrapper first refreshes the shared singleton caches that the response affects (user, coins,
 * remote config, cards) and then forwards the output. The failure wrapper forwards only when a
 * handler was supplied. Login and ChangeUT first wait for the device-info fetch. Login also sends
 * the attribution fields held by AppsFlyerDataManager. SetClientName is the only place that hands
 * the shared base info to GiftAPIBaseHelper.
 */
using GiftDeviceInfo;
using GiftUnityNetwork;
using UnityEngine;


namespace GiftClient {
    public class Client {
        /// <summary>
        /// A single static instance shared by all calls. The static constructor fills its domains
        /// and SetClientName adds the client name.
        /// </summary>
        private static GiftAPIBaseInfo baseInfo = new GiftAPIBaseInfo
        ();

        /// <summary>
        /// Runs before any static member is used, so the domains are set before SetClientName can
        /// pass baseInfo on.
        /// </summary>
        static Client() 
        {
            baseInfo.gift_domain_development = "http://api-dev.gift-service.example:8010";
            baseInfo.gift_domain_production = "https://api.gift-service.example";
        }

        public static void ChangeUT(string ut,
                                    RequestSuccess<LoginAPOutput> onSuccess,
                                    RequestFail onFail) 
        {
            // The fetch result flag is ignored, so the user-type change is sent whether or not the
            // device info was fetched.
            GiftDeviceCommonInfoFetcher.StartFetch((bool success) => {
                ChangeUTAfterFetchDeviceInfo(ut, onSuccess, onFail);
            });
        }

        public static void ChangeUTAfterFetchDeviceInfo(string ut,
                                                        RequestSuccess<LoginAPOutput> onSuccess,
                                                        RequestFail onFail) 
        {
            GiftClientRequest<LoginAPIOperation, LoginAPInput, LoginAPOutput> request = new GiftClientRequest<LoginAPIOperation, LoginAPInput, LoginAPOutput>
                ();
            // This is the same login operation Login uses, with a different action, so the
            // response also carries user and remote config data.
            request.API.input.action = "modify_user_type";
            request.API.input.user.ut = ut;
            

            RequestSuccess<LoginAPOutput> success = (LoginAPOutput output) => {
                // ChangeUT passes -1 as the time where Login passes output.utc_time. The caches
                // are refreshed before the caller's handler runs, so that handler sees the updated
                // state.
                Singleton<GiftUserInfoCache>.Instance.ReloadUser(output.user, -1);
                Singleton<GiftConfigCache>.Instance.ReloadConfig(output.remote_config);
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };


            RequestFail fail = (NetworkError error) => {
                if (onFail != null) {
                    onFail(error);
                }
            };
            // Both callbacks are always wrapped here, so passing null for onSuccess or onFail is
            // allowed.
            request.Request(success, fail);

        }

        public static void DeductCoins(long coins,
                                       string reason,
                                       RequestSuccess<DeductCoinsAPIOutput> onSuccess,
                                       RequestFail onFail) 
        {
            GiftClientRequest<DeductCoinsAPIOperation, DeductCoinsAPIInput, DeductCoinsAPIOutput> request = new GiftClientRequest<DeductCoinsAPIOperation, DeductCoinsAPIInput, DeductCoinsAPIOutput>
                ();
            // The amount is sent as given, and this method does no range check on coins.
            request.API.input.cost_coins = coins;
            request.API.input.reason = reason;

            RequestSuccess<DeductCoinsAPIOutput> success = (DeductCoinsAPIOutput output) => {
                // Only the coin fields of the user cache are updated from the response, unlike
                // login, which reloads the whole user.
                Singleton<GiftUserInfoCache>.Instance.UpdateCoinsInfo(output.user);
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };

            RequestFail fail = (NetworkError error) => {
                if (onFail != null) {
                    onFail(error);
                }
            };
            request.Request(success, fail);
        }

        public static void WatchVideoForBonus(int coins, RequestSuccess<WatchVideoAPIOutput> onSuccess,
                                              RequestFail onFail)
        {
            GiftClientRequest<WatchVideoAPIOperation, WatchVideoAPIInput, WatchVideoAPIOutput> request = new GiftClientRequest<WatchVideoAPIOperation, WatchVideoAPIInput, WatchVideoAPIOutput>();
            // The coins argument is sent as game_reward. The resulting balance comes back in
            // output.user and updates the coin cache.
            request.API.input.game_reward = coins;

            RequestSuccess<WatchVideoAPIOutput> success = (WatchVideoAPIOutput output) => {
                Singleton<GiftUserInfoCache>.Instance.UpdateCoinsInfo(output.user);
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };

            RequestFail fail = (NetworkError error) => {
                if (onFail != null) {
                    onFail(error);
                }
            };
            request.Request(success, fail);
        }

        public static void FetchGameEventInfo(RequestSuccess<EventFeedsAPIOutput> onSuccess,
                                                   RequestFail onFail)
        {
            // Has no input fields. The output goes to the caller and no cache is updated.
            GiftClientRequest<EventFeedsAPIOperation, EventFeedsAPInput, EventFeedsAPIOutput>request = new GiftClientRequest<EventFeedsAPIOperation, EventFeedsAPInput, EventFeedsAPIOutput>();
            RequestSuccess<EventFeedsAPIOutput> success = (EventFeedsAPIOutput output) => {
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };

            RequestFail fail = (NetworkError error) => {
                if (onFail != null) {
                    onFail(error);
                }
            };
            request.Request(success, fail);
        }

        public static void UpdateUserScoreInGameEvent(string event_id,
                                                      string score_number_part,
                                                      string score_unit_part,
                                                      RequestSuccess<EventUpdateScoreAPIOutput> onSuccess,
                                                      RequestFail onFail,
                                                      string sub_event_id = null)
        {
            GiftClientRequest<EventUpdateScoreAPIOperation, EventUpdateScoreAPInput, EventUpdateScoreAPIOutput> request = new GiftClientRequest<EventUpdateScoreAPIOperation, EventUpdateScoreAPInput, EventUpdateScoreAPIOutput>();
            request.API.input.event_id = event_id;
            request.API.input.score_number_part = score_number_part;
            request.API.input.score_unit_part = score_unit_part;
            // When sub_event_id is null the input field is left untouched, so nothing from this
            // method is assigned to it.
            if (sub_event_id != null) {
                request.API.input.sub_event_id = sub_event_id;
            }
            RequestSuccess<EventUpdateScoreAPIOutput> success = (EventUpdateScoreAPIOutput output) => {
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };

            RequestFail fail = (NetworkError error) => {
                if (onFail != null) {
                    onFail(error);
                }
            };
            request.Request(success, fail);

        }



        public static void FetchSpecificEventInfo(string event_id,
                                                  RequestSuccess<EventSpecificAPIOutput> onSuccess,
                                                  RequestFail onFail,
                                                  string sub_event_id = null)
        {
            GiftClientRequest<EventSpecificAPIOperation, EventSpecificAPInput, EventSpecificAPIOutput> request = new GiftClientRequest<EventSpecificAPIOperation, EventSpecificAPInput, EventSpecificAPIOutput>();
            // The event is chosen through the operation's request path, not through input fields.
            // sub_event_id is passed on even when it is null.
            request.API.operation.ConfigLeaderBoardPath(event_id, sub_event_id);
            RequestSuccess<EventSpecificAPIOutput> success = (EventSpecificAPIOutput output) => {
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };

            RequestFail fail = (NetworkError error) => {
                if (onFail != null) {
                    onFail(error);
                }
            };
            request.Request(success, fail);
        }

        public static void SetClientName(string clientName) 
        {
            // After the name is set, the whole baseInfo, including both domains, is pushed to
            // GiftAPIBaseHelper. That is the only place in this class where it is configured.
            baseInfo.gift_client_name = clientName;
            GiftAPIBaseHelper.ConfigAPIBaseInfo(baseInfo);
        }

        public static void FetchLeaderBoardInfo(string event_id,
                                                RequestSuccess<LeaderBoardAPIOutput> onSuccess,
                                                RequestFail onFail,
                                                string sub_event_id = null)
        {
            GiftClientRequest<LeaderBoardAPIOperation, LeaderBoardAPInput, LeaderBoardAPIOutput> request = new GiftClientRequest<LeaderBoardAPIOperation, LeaderBoardAPInput, LeaderBoardAPIOutput>();
            // Uses the same path setup as FetchSpecificEventInfo, only on the leaderboard
            // operation.
            request.API.operation.ConfigLeaderBoardPath(event_id, sub_event_id);
            RequestSuccess<LeaderBoardAPIOutput> success = (LeaderBoardAPIOutput output) => {
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };

            RequestFail fail = (NetworkError error) => {
                if (onFail != null) {
                    onFail(error);
                }
            };
            request.Request(success, fail);
        }

        public static void Login(RequestSuccess<LoginAPOutput> onSuccess,
                                 RequestFail onFail)
        {
            // As in ChangeUT, the fetch result is ignored and sign-in goes ahead once the fetch
            // calls back.
            GiftDeviceCommonInfoFetcher.StartFetch((bool success) => {
                LoginAfterFetchDeviceInfo(onSuccess, onFail);
            });
        }

        public static void LoginAfterFetchDeviceInfo(RequestSuccess<LoginAPOutput> onSuccess,
                                                     RequestFail onFail)
        {
            Debug.Log("GiftClient will login");
            GiftClientRequest<LoginAPIOperation, LoginAPInput, LoginAPOutput>request = new GiftClientRequest<LoginAPIOperation, LoginAPInput, LoginAPOutput>();
            request.API.input.action = "sign_in";
            // The attribution fields come from AppsFlyerDataManager. If no conversion data has
            // been saved or received, category is "Organic" and the other three are empty strings.
            request.API.input.user.category = AppsFlyerDataManager.Instance.UserCategory;
            request.API.input.user.campaign_id = AppsFlyerDataManager.Instance.CampaignID;
            request.API.input.user.af_channel = AppsFlyerDataManager.Instance.AFChannel;
            request.API.input.user.media_source = AppsFlyerDataManager.Instance.MediaSource;
            // custom_group comes from the device-info fetcher, which is why Login waits for
            // StartFetch first.
            request.API.input.user.custom_group = GiftDeviceCommonInfoFetcher.UmengChannelString();

            RequestSuccess<LoginAPOutput> success = (LoginAPOutput output) => {
                // The user cache gets the server's utc_time along with the user. The remote config
                // is reloaded before the caller is notified.
                Singleton<GiftUserInfoCache>.Instance.ReloadUser(output.user, output.utc_time);
                Singleton<GiftConfigCache>.Instance.ReloadConfig(output.remote_config);
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };


            RequestFail fail = (NetworkError error) => {
                if (onFail != null) {
                    onFail(error);
                }
            };
            request.Request(success, fail);
        }

        public static void RefreshRedeemAndWalletCard(RequestSuccess<GiftRefreshWalletCardsOutput> onSuccess,
                                           RequestFail onFail)
        {
            GiftClientRequest<GiftRefreshWalletCardsOperation, GiftRefreshWalletCardsInput, GiftRefreshWalletCardsOutput> request = new GiftClientRequest<GiftRefreshWalletCardsOperation, GiftRefreshWalletCardsInput, GiftRefreshWalletCardsOutput>();

            RequestSuccess<GiftRefreshWalletCardsOutput> success = (GiftRefreshWalletCardsOutput output) => {
                // The currency and card-type lists are loaded before the card list and wallet, and
                // that order is kept.
                Singleton<GiftCardsDataCache>.Instance.LoadConfig(output.available_currency_list, output.available_card_type_list);
                Singleton<GiftCardsDataCache>.Instance.LoadCardsInfo(output.card_list, output.wallet);
               
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };

            // onFail is passed straight to the request with no null-check wrapper, unlike most
            // methods here. RedeemCard and FetchWalletCardCode do the same.
            request.Request(success, onFail);
        }

        public static void RedeemCard(string cardType,
                                      string worth,
                                      string curreny,
                                      RequestSuccess<GiftRedeemCardOutput> onSuccess,
                                      RequestFail onFail) 
        {
            GiftClientRequest<GiftRedeemCardOperation, GiftRedeemCardInput, GiftRedeemCardOutput> request = new GiftClientRequest<GiftRedeemCardOperation, GiftRedeemCardInput, GiftRedeemCardOutput>();
            request.API.input.card_type = cardType;
            request.API.input.worth = worth;
            request.API.input.currency = curreny;

            RequestSuccess<GiftRedeemCardOutput> success = (GiftRedeemCardOutput output) => {
                // Redeeming updates two caches: the coin balance from output.user, and the card
                // list and wallet.
                Singleton<GiftUserInfoCache>.Instance.UpdateCoinsInfo(output.user);
                Singleton<GiftCardsDataCache>.Instance.LoadCardsInfo(output.card_list, output.wallet);

                if (onSuccess != null) {
                    onSuccess(output);
                }
            };

            request.Request(success, onFail);
        }

        public static void FetchWalletCardCode(int card_timestamp,
                                               RequestSuccess<GiftWalletCardCodeOutput> onSuccess,
                                               RequestFail onFail)
        {
            GiftClientRequest<GiftWalletCardCodeOperation, GiftWalletCardCodeInput, GiftWalletCardCodeOutput> request = new GiftClientRequest<GiftWalletCardCodeOperation, GiftWalletCardCodeInput, GiftWalletCardCodeOutput>();
            // The card is identified by its timestamp, which is copied back from the response into
            // the cached item.
            request.API.input.card_timestamp = card_timestamp;

            RequestSuccess<GiftWalletCardCodeOutput> success = (GiftWalletCardCodeOutput output) => {
                // The response fields are copied into a new GiftWalletCardItem, so
                // UpdateWalletCardCode receives the same item type the card cache works with.
                GiftWalletCardItem item = new GiftWalletCardItem();
                item.currency = output.currency;
                item.worth = output.worth;
                item.card_type = output.card_type;
                item.card_timestamp = output.card_timestamp;
                item.cool_down_remain_time = output.cool_down_remain_time;
                item.status = output.status;
                item.claim_code = output.claim_code;
                Singleton<GiftCardsDataCache>.Instance.UpdateWalletCardCode(item);

                if (onSuccess != null) {
                    onSuccess(output);
                }
            };

            request.Request(success, onFail);
        }

        public static void CommitIAPPurchase(GiftIAPProductInfo product,
                                             RequestSuccess<GiftShopPurchaseAPIOutput> onSuccess,
                                             RequestFail onFail,
                                             bool checkOnly = true)
        {
            GiftClientRequest<GiftShopPurchaseAPIOperation, GiftShopPurchaseAPIInput, GiftShopPurchaseAPIOutput> request = new GiftClientRequest<GiftShopPurchaseAPIOperation, GiftShopPurchaseAPIInput, GiftShopPurchaseAPIOutput>();
            request.API.input.sku = product.sku;
            // purchase_method is always "cash" for this call.
            request.API.input.purchase_method = "cash";
            request.API.input.product_id = product.productId;
            request.API.input.transaction_id = product.transactionId;
            request.API.input.language = GiftDeviceCommonInfoFetcher.LocalLanguageCode();
            request.API.input.price = product.price;
         
            // The sandbox flag is a string, and the same string is both signed and sent, so the
            // two must stay the same value.
            string is_sandbox = GameSetup.InDebugMode ? "true" : "false";
            // The signed string is the fixed prefix followed by receipt, product id and sandbox
            // flag, with no separators. For example, receipt "abc", product "p1" and debug off
            // give the prefix followed by "abcp1false", and its MD5 is sent as sec.
            string origString = string.Format("YOUR_SERVER_SECRET{0}{1}{2}", product.base64Receipt, product.productId, is_sandbox);
            string signSec = UnityGiftFoundation.StringUtils.Md5Sum(origString);
            request.API.input.purchase_data.data = product.base64Receipt;
            // The udid field carries the product id, matching the second value in the signed
            // string.
            request.API.input.purchase_data.udid = product.productId;
            request.API.input.purchase_data.is_sandbox = is_sandbox;
            request.API.input.purchase_data.sec = signSec;
            Debug.Log("CommitIAPPurchase receipt " + product.base64Receipt);
            // checkOnly defaults to true and is passed to the operation, which chooses whether
            // only the receipt is checked.
            request.API.operation.CheckReceiptOnly(checkOnly);
            RequestSuccess<GiftShopPurchaseAPIOutput> success = (GiftShopPurchaseAPIOutput output) => {
                // After a successful purchase call, only the coin fields of the user cache are
                // refreshed from output.user.
                Singleton<GiftUserInfoCache>.Instance.UpdateCoinsInfo(output.user);
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };
            
            RequestFail fail = (NetworkError error) => {
                if (onFail != null) {
                    onFail(error);
                }
            };
            request.Request(success, fail);
        }

        public static void SyncTime(RequestSuccess<SyncTimeAPIOutput> onSuccess,
                                    RequestFail onFail)
        {
            // A plain request and response with no input and no cache update. The server time is
            // in the output, for the caller to use.
            GiftClientRequest<SyncTimeAPIOperation, SyncTimeAPIInput, SyncTimeAPIOutput> request = 
            new GiftClientRequest<SyncTimeAPIOperation, SyncTimeAPIInput, SyncTimeAPIOutput>();
            RequestSuccess<SyncTimeAPIOutput> success = (SyncTimeAPIOutput output) => {
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };

            RequestFail fail = (NetworkError error) => {
                if (onFail != null) {
                    onFail(error);
                }
            };
            request.Request(success, fail);
        }

        public static void UpdateCurrentUserInfo(string user_name,
                                                 string email,
                                                 RequestSuccess<UpdateCurrentUserAPIOutput> onSuccess,
                                                 RequestFail onFail)
        {
            GiftClientRequest<UpdateCurrentUserAPIOperation, UpdateCurrentUserAPIInput, UpdateCurrentUserAPIOutput> request =
            new GiftClientRequest<UpdateCurrentUserAPIOperation, UpdateCurrentUserAPIInput, UpdateCurrentUserAPIOutput>();
            // "update_user" is shared by the three UpdateCurrentUser methods. Each one fills only
            // its own user fields.
            request.API.input.action = "update_user";
            request.API.input.user.user_name = user_name;
            request.API.input.user.email = email;
            RequestSuccess<UpdateCurrentUserAPIOutput> success = (UpdateCurrentUserAPIOutput output) => {
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };

            RequestFail fail = (NetworkError error) => {
                if (onFail != null) {
                    onFail(error);
                }
            };
            request.Request(success, fail);
        }

        public static void UpdateCurrentUserCustomGroup(string group,
                                                        RequestSuccess<UpdateCurrentUserAPIOutput> onSuccess,
                                                        RequestFail onFail)
        {
            GiftClientRequest<UpdateCurrentUserAPIOperation, UpdateCurrentUserAPIInput, UpdateCurrentUserAPIOutput> request = new GiftClientRequest<UpdateCurrentUserAPIOperation, UpdateCurrentUserAPIInput, UpdateCurrentUserAPIOutput>();
            request.API.input.action = "update_user";
            // Sets only custom_group. Login fills the same field from the device channel string.
            request.API.input.user.custom_group = group;
            RequestSuccess<UpdateCurrentUserAPIOutput> success = (UpdateCurrentUserAPIOutput output) => {
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };

            RequestFail fail = (NetworkError error) => {
                if (onFail != null) {
                    onFail(error);
                }
            };
            request.Request(success, fail);
        }

        public static void UpdateCurrentUserVIPState(int vipLevel,
                                                     RequestSuccess<UpdateCurrentUserAPIOutput> onSuccess,
                                                     RequestFail onFail)
        {
            GiftClientRequest<UpdateCurrentUserAPIOperation, UpdateCurrentUserAPIInput, UpdateCurrentUserAPIOutput> request = new GiftClientRequest<UpdateCurrentUserAPIOperation, UpdateCurrentUserAPIInput, UpdateCurrentUserAPIOutput>();
            request.API.input.action = "update_user";
            // The VIP level is sent as an int in vip_user, and the local user cache is not changed
            // here.
            request.API.input.user.vip_user = vipLevel;
            RequestSuccess<UpdateCurrentUserAPIOutput> success = (UpdateCurrentUserAPIOutput output) => {
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };

            RequestFail fail = (NetworkError error) => {
                if (onFail != null) {
                    onFail(error);
                }
            };
            request.Request(success, fail);
        }

        public static void UploadUserData(object data,
                                          RequestSuccess<LoadUserDataAPIOutput> onSuccess,
                                          RequestFail onFail,
                                          bool checkOnly = true)
        {
            GiftClientRequest<LoadUserDataAPIOperation, LoadUserDataAPIInput, LoadUserDataAPIOutput> request = new GiftClientRequest<LoadUserDataAPIOperation, LoadUserDataAPIInput, LoadUserDataAPIOutput>();
            // data is an arbitrary object assigned to the input as given. The response goes to the
            // caller without touching any cache.
            request.API.input.data = data;

           
            RequestSuccess<LoadUserDataAPIOutput> success = (LoadUserDataAPIOutput output) => {
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };

            RequestFail fail = (NetworkError error) => {
                if (onFail != null) {
                    onFail(error);
                }
            };
            request.Request(success, fail);
        }

        public static void GetUserData(
                                          RequestSuccess<GetUserDataAPIOutput> onSuccess,
                                          RequestFail onFail,
                                          bool checkOnly = true)
        {
            // Has no input fields and forwards the stored-data response to the caller without
            // caching it.
            GiftClientRequest<GetUserDataAPIOperation, GetUserDataAPIInput, GetUserDataAPIOutput> request = new GiftClientRequest<GetUserDataAPIOperation, GetUserDataAPIInput, GetUserDataAPIOutput>();

            RequestSuccess<GetUserDataAPIOutput> success = (GetUserDataAPIOutput output) => {
                if (onSuccess != null) {
                    onSuccess(output);
                }
            };

            RequestFail fail = (NetworkError error) => {
                if (onFail != null) {
                    onFail(error);
                }
            };
            request.Request(success, fail);
        }
    }
}
