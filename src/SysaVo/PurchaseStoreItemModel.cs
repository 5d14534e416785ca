using PurchaseType = SlideCarGame.PurchaseType;
namespace SysaVo
{
    /// <summary>
    /// 购物商城富豪数据类
    /// </summary>
    public class PurchaseStoreItemModel
    {
        /// <summary>
        /// 货币类型 订阅 or 金币
        /// </summary>
        public PurchaseType RevenueType;

        /// <summary>
        /// IAP 商品ID 
        /// </summary>
        public string SKU;

        /// <summary>
        /// 金币数量
        /// </summary>
        public int CoinCount;

        /// <summary>
        /// 提示数量
        /// </summary>
        public int HintCount;

        /// <summary>
        /// 价格
        /// </summary>
        public double Price;
    }
}
