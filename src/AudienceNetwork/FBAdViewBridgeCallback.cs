/*
 * Parameterless callback signature for ad view events with no payload.
 */
namespace AudienceNetwork
{
	public delegate void FBAdViewBridgeCallback();
}
