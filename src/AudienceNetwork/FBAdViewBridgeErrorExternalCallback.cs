/*
 * Internal ad view error callback that also takes an int identifying its source.
 */
namespace AudienceNetwork
{
	internal delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);
}
