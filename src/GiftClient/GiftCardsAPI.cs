using System.Collections.Generic;
using GiftUnityNetwork;

namespace GiftClient
{
    /// <summary>
    /// A gift card: an offer of the server's card list, or a card in the user's wallet.
    /// </summary>
    public class GiftWalletCardItem
    {
        /// <summary>
        /// Field names are the JSON keys LitJson reads and writes, so renaming one changes what is
        /// sent and read.
        /// </summary>
        public string currency;
        public string worth;
        public string card_type;
        /// <summary>
        /// This timestamp is what GiftWalletCardCodeInput sends to ask for one wallet card's code.
        /// </summary>
        public int card_timestamp;
        public int cool_down_remain_time;
        public string status;
        public string claim_code;
    }

    public class GiftRefreshWalletCardsOperation : GiftAPIOperation
    {
        public GiftRefreshWalletCardsOperation()
        {
            Path = "/api/cards/refresh";
        }
    }

    /// <summary>
    /// An empty input is still posted, as the JSON object {}.
    /// </summary>
    public class GiftRefreshWalletCardsInput
    {
    }

    public class GiftRefreshWalletCardsOutput
    {
        public List<string> available_currency_list;
        public List<string> available_card_type_list;
        public List<GiftWalletCardItem> card_list;
        public List<GiftWalletCardItem> wallet;
    }

    public class GiftRedeemCardOperation : GiftAPIOperation
    {
        public GiftRedeemCardOperation()
        {
            Path = "/api/cards/redeem";
        }
    }

    public class GiftRedeemCardInput
    {
        /// <summary>
        /// An offer is named by the same three fields as in GiftWalletCardItem.
        /// </summary>
        public string card_type;
        public string worth;
        public string currency;
    }

    public class GiftRedeemCardOutput
    {
        public GiftUserInfo user;
        public List<GiftWalletCardItem> card_list;
        public List<GiftWalletCardItem> wallet;
    }

    public class GiftWalletCardCodeOperation : GiftAPIOperation
    {
        public GiftWalletCardCodeOperation()
        {
            Path = "/api/cards/code";
        }
    }

    public class GiftWalletCardCodeInput
    {
        public int card_timestamp;
    }

    /// <summary>
    /// The wallet card asked for, with its claim code.
    /// </summary>
    public class GiftWalletCardCodeOutput : GiftWalletCardItem
    {
    }
}
