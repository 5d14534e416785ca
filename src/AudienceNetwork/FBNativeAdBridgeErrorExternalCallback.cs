/*
 * Internal native ad error callback that also takes an int identifying its source.
 */
namespace AudienceNetwork
{
	internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);
}
