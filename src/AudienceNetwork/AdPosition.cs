/*
 * Names the three placements an ad view can take: custom, top or bottom.
 */
namespace AudienceNetwork
{
	public enum AdPosition
	{
		CUSTOM,
		TOP,
		BOTTOM
	}
}
