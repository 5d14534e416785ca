/*
 * Parameterless callback signature for native ad events with no payload.
 */
namespace AudienceNetwork
{
	public delegate void FBNativeAdBridgeCallback();
}
