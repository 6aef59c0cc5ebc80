/*
 * Server description of one banner, filled from JSON. The constructor creates the nested display
 * and format objects so ReadFromJson and the test banners can fill them in place.
 */
using UnityEngine;

public class OfferWallBannerInfo : System.IComparable
{
    public OfferWallBannerInfo()
    {
        DisplayInfo = new OfferWallBannerDisplayInfo();
        Format = new OfferWallBannerFormat();
    }

    public void ReadFromJson(JsonObject.JSON json,string pictureCdn)
    {
        this.ID = json.ToInt("ID");

        // The CDN base comes from the client info of the same response and is used to build the
        // image address.
        this.DisplayInfo.ReadFromJson(json.ToJSON("DisplayInfo"), pictureCdn);
        this.Format.ReadFromJson(json.ToJSON("Format"));

        this.Weight = json.ToInt("Weight");
		this.Application = json.ToInt("Application");
        this.ApplicationPlatform = json.ToString("ApplicationPlatform");
        this.ProjectSlug = json.ToString("ProjectSlug");
        this.ProjectId = json.ToInt("ProjectId");
        this.Url = json.ToString("Url");
		this.StatsSendShow = json.ToBoolean("StatsSendShow");
    }

    #region IComparable implementation

    /// <summary>
    /// Negating the weight comparison sorts higher weights first, which is the order List.Sort
    /// leaves before the loader cuts the list. Objects of another type compare as equal.
    /// </summary>
    public int CompareTo(object obj)
    {
        OfferWallBannerInfo Banner = obj as OfferWallBannerInfo;

        if (Banner != null)
        {
            return -1 * this.Weight.CompareTo(Banner.Weight);
        }
        else
        {
            return 0;
        }
    }

    #endregion

    public int ID;
    public OfferWallBannerDisplayInfo DisplayInfo;
    public OfferWallBannerFormat Format;
    public int Weight;
    public int Application;
    public string ApplicationPlatform;
    public string ProjectSlug;
    public int ProjectId;
    public string Url;
    public bool StatsSendShow;
}
