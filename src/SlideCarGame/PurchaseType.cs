/*
 * Two purchase kinds, coin and video, with fixed values 0 and 1.
 */
namespace SlideCarGame
{
    public enum PurchaseType
    {
        Coin = 0,
        Video = 1
    }
}
