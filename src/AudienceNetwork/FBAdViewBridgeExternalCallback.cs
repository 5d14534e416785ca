/*
 * Internal ad view event callback that takes only an int identifying its source.
 */
namespace AudienceNetwork
{
	internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);
}
