/*
 * Internal interstitial error callback that also takes an int identifying its source.
 */
namespace AudienceNetwork
{
	internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);
}
