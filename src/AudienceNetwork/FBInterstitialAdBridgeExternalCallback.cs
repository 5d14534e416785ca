/*
 * Internal interstitial event callback that takes only an int identifying its source.
 */
namespace AudienceNetwork
{
	internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
}
