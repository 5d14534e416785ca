using GiftUnityNetwork;

namespace GiftClient
{
    public class DeductCoinsAPIOperation : GiftAPIOperation
    {
        public DeductCoinsAPIOperation()
        {
            Path = "/api/coins/deduct";
        }
    }

    public class DeductCoinsAPIInput
    {
        /// <summary>
        /// A long, like GiftUserInfo.coins.
        /// </summary>
        public long cost_coins;
        public string reason;
    }

    public class DeductCoinsAPIOutput
    {
        public GiftUserInfo user;
    }

    public class WatchVideoAPIOperation : GiftAPIOperation
    {
        public WatchVideoAPIOperation()
        {
            Path = "/api/coins/watch_video";
        }
    }

    public class WatchVideoAPIInput
    {
        public int game_reward;
    }

    public class WatchVideoAPIOutput
    {
        public GiftUserInfo user;
    }

    /// <summary>
    /// A store purchase handed to the server with its receipt.
    /// </summary>
    public class GiftIAPProductInfo
    {
        public string sku;
        public string productId;
        public string transactionId;
        public double price;
        public string base64Receipt;
    }

    public class GiftShopPurchaseAPIOperation : GiftAPIOperation
    {
        public GiftShopPurchaseAPIOperation()
        {
            // A new operation only checks the receipt; CheckReceiptOnly(false) must be called
            // before the purchase is committed.
            CheckReceiptOnly(true);
        }

        public void CheckReceiptOnly(bool checkOnly)
        {
            // The flag goes in the query string, since the body holds only the input's fields.
            Path = checkOnly ? "/api/iap/commit?check_only=true" : "/api/iap/commit";
        }
    }

    public class GiftPurchaseData
    {
        public string data;
        public string udid;
        /// <summary>
        /// Sent as a JSON string, not as a boolean.
        /// </summary>
        public string is_sandbox;
        public string sec;
    }

    public class GiftShopPurchaseAPIInput
    {
        public string sku;
        public string purchase_method;
        public string product_id;
        public string transaction_id;
        public string language;
        public double price;
        /// <summary>
        /// Created up front so its fields can be set directly; left alone, it is sent with all
        /// fields null.
        /// </summary>
        public GiftPurchaseData purchase_data = new GiftPurchaseData();
    }

    public class GiftShopPurchaseAPIOutput
    {
        public GiftUserInfo user;
    }
}
