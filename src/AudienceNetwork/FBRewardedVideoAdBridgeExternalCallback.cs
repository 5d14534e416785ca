/*
 * Internal rewarded video event callback that takes only an int identifying its source.
 */
namespace AudienceNetwork
{
	internal delegate void FBRewardedVideoAdBridgeExternalCallback(int uniqueId);
}
