/*
 * Reads a banner's size format from JSON and maps its code to one of two layout sizes.
 */
using UnityEngine;

public class OfferWallBannerFormat
{
    public enum Size
    {
        Big510,
        Small250
    }


    private const string BIG_BANNER = @"mobile-offerwall-510";
    private const string SMALL_BANNER = @"mobile-offerwall-250";

    public OfferWallBannerFormat()
    {
    }

    public void ReadFromJson(JsonObject.JSON json)
    {
        this.Code = json.ToString("Code");
        this.Width = json.ToInt("Width");
        this.Height = json.ToInt("Height");
    }

    /// <summary>
    /// Any code other than the two known ones is logged as an error and treated as big, so it is
    /// placed with the big banners.
    /// </summary>
    public Size GetBannerType()
    {
        switch (Code)
        {
            case BIG_BANNER:
                return Size.Big510;
            case SMALL_BANNER:
                return Size.Small250;
            default:
                Debug.LogError("cannot parse format code");

                return Size.Big510;
        }
    }

    public string Code;
    public int Width;
    public int Height;
}
