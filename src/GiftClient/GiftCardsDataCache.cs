using System.Collections.Generic;

namespace GiftClient
{
    /// <summary>
    /// The gift cards the server offers and the cards in the user's wallet.
    /// </summary>
    public class GiftCardsDataCache : Singleton<GiftCardsDataCache>
    {
        private List<string> m_CurrencyList = new List<string>();
        private List<string> m_CardTypeList = new List<string>();
        private List<GiftWalletCardItem> m_CardList = new List<GiftWalletCardItem>();
        private List<GiftWalletCardItem> m_Wallet = new List<GiftWalletCardItem>();

        public void LoadConfig(List<string> currencyList, List<string> cardTypeList)
        {
            m_CurrencyList = currencyList ?? new List<string>();
            m_CardTypeList = cardTypeList ?? new List<string>();
        }

        public void LoadCardsInfo(List<GiftWalletCardItem> cardList, List<GiftWalletCardItem> wallet)
        {
            m_CardList = cardList ?? new List<GiftWalletCardItem>();
            m_Wallet = wallet ?? new List<GiftWalletCardItem>();
        }

        /// <summary>
        /// Replaces the wallet card of the same timestamp (or adds it).
        /// </summary>
        public void UpdateWalletCardCode(GiftWalletCardItem item)
        {
            int index = m_Wallet.FindIndex(card => card.card_timestamp == item.card_timestamp);
            if (index >= 0)
            {
                m_Wallet[index] = item;
            }
            else
            {
                m_Wallet.Add(item);
            }
        }
    }
}
