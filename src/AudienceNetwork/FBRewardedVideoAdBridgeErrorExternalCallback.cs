/*
 * Internal rewarded video error callback that also takes an int identifying its source.
 */
namespace AudienceNetwork
{
	internal delegate void FBRewardedVideoAdBridgeErrorExternalCallback(int uniqueId, string error);
}
