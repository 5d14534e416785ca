/*
 * Parameterless callback signature for interstitial ad events with no payload.
 */
namespace AudienceNetwork
{
	public delegate void FBInterstitialAdBridgeCallback();
}
