/*
 * Parses the offer wall response into its client info and banner list.
 */
using UnityEngine;
using System.Collections.Generic;

public class OfferWallServerResponce
{
    public OfferWallClientInfo ClientInfo;
    public List<OfferWallBannerInfo> Banners;

    public OfferWallServerResponce()
    {
        ClientInfo = new OfferWallClientInfo();
        Banners = new List<OfferWallBannerInfo>();
    }

    public void ReadFromJson(JsonObject.JSON json)
    {
        // Client info is read first because every banner needs its CDNBaseUrl to build its image
        // address.
        ClientInfo.ReadFromJson(json.ToJSON("ClientInfo"));

        foreach (JsonObject.JSON bannerJson in json.ToArray<JsonObject.JSON>("Banners"))
        {
            OfferWallBannerInfo Banner = new OfferWallBannerInfo();
            Banner.ReadFromJson(bannerJson,ClientInfo.CDNBaseUrl);

                Banners.Add (Banner);
        }
    }
}
