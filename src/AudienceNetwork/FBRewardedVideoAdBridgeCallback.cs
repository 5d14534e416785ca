/*
 * Parameterless callback signature for rewarded video ad events with no payload.
 */
namespace AudienceNetwork
{
	public delegate void FBRewardedVideoAdBridgeCallback();
}
