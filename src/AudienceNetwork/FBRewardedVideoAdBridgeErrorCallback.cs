/*
 * Callback signature for rewarded video ad events that carry an error message.
 */
namespace AudienceNetwork
{
	public delegate void FBRewardedVideoAdBridgeErrorCallback(string error);
}
