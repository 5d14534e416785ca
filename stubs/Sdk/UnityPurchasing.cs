// Stand-in for Unity IAP's product types (UnityEngine.Purchasing): the product kinds and a
// store product with its price data. No store exists here, so no Product is ever made by the
// billing stand-in.

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
    }

    public class ProductMetadata
    {
        public decimal localizedPrice;
        public string localizedPriceString;
        public string isoCurrencyCode;
    }

    public class Product
    {
        public ProductMetadata metadata;
    }
}
