/// <summary>
/// Banner position choices; TOP is pinned to 1, so BOTTOM is 2 and no member is 0.
/// </summary>
public enum IronSourceBannerPosition
{
	TOP = 1,
	BOTTOM
}
