/*
 * One shop offer: payment type, SKU, coins, hints and price.
 */
using UnityEngine;

namespace SlideCarGame
{
	public class PurchaseStoreItemModel
	{
        public PurchaseType RevenueType;
        public string SKU;
        public int CoinCount;
        public int HintCount;
        public double Price;
  
	}
}
