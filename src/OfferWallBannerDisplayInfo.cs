/*
 * Holds a banner's image path and its download address, built from the loader URL's scheme plus a
 * colon, the picture CDN and the path.
 */
using UnityEngine;

public class OfferWallBannerDisplayInfo
{
    private static string PROTOCOL { get { return new System.Uri(OfferWallLoader.Url).Scheme + ":"; } }

    public string path = null;
    public string remotePath = null;

    public OfferWallBannerDisplayInfo()
    {
    }

    public void ReadFromJson(JsonObject.JSON json, string pictureCdn)
    {
        path = json.ToString("path");

        remotePath = PROTOCOL + pictureCdn + path;
    }
}
