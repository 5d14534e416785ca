/*
 * Callback signature for ad view events that carry an error message.
 */
namespace AudienceNetwork
{
	public delegate void FBAdViewBridgeErrorCallback(string error);
}
