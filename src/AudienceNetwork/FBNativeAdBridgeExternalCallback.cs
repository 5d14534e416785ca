/*
 * Internal native ad event callback that takes only an int identifying its source.
 */
namespace AudienceNetwork
{
	internal delegate void FBNativeAdBridgeExternalCallback(int uniqueId);
}
