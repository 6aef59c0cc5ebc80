/*
 * Client and campaign data from the offer wall response. The parser hands CDNBaseUrl to every
 * banner as its picture CDN, and banners pass the whole object to analytics with show and click
 * events.
 */
using UnityEngine;

public class OfferWallClientInfo
{
    public int Id;
    public string ProjectSlug;
    public int ProjectId;
    public string PlatformCode;
    public string SpaceTypeCode;
    public string CampaignSlug;
    public int CampaignId;
    public string CDNBaseUrl;

    public OfferWallClientInfo ()
    {
    }

    public void ReadFromJson(JsonObject.JSON json)
    {
        Id = json.ToInt("Id");
        ProjectSlug = json.ToString("ProjectSlug");
        ProjectId = json.ToInt("ProjectId");
        PlatformCode = json.ToString("PlatformCode");
        SpaceTypeCode = json.ToString("SpaceTypeCode");
        CampaignSlug = json.ToString("CampaignSlug");
        CampaignId = json.ToInt("CampaignId");
        CDNBaseUrl = json.ToString("CDNBaseUrl");
    }
}
