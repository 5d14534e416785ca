/*
 * Callback signature for native ad events that carry an error message.
 */
namespace AudienceNetwork
{
	public delegate void FBNativeAdBridgeErrorCallback(string error);
}
