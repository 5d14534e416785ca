/// <summary>
/// Holds five attribution strings as public fields, each null until assigned.
/// </summary>
public struct AppsFlyerConversionInfo
{
	public string UserCategory;

	public string AFChannel;

	public string CampaignID;

	public string MediaSource;

	public string AFSiteId;
}
