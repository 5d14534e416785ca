/*
 * Callback signature for interstitial ad events that carry an error message.
 */
namespace AudienceNetwork
{
	public delegate void FBInterstitialAdBridgeErrorCallback(string error);
}
