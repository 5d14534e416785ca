// Stand-in for Unity IAP's product types (UnityEngine.Purchasing): the product kinds and a
// store product with its price data. No store exists here: the billing stand-in makes a Product
// only for a purchase a test has made pay.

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
