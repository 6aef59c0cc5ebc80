/*
 * Pairs a banner's server description with the sprite made from its image.
 */
using UnityEngine;

public class OfferWallBannerCompleteInfo : System.IComparable
{
    public OfferWallBannerCompleteInfo(OfferWallBannerInfo bannerInfo, tk2dSprite sprite)
    {
        BannerInfo = bannerInfo;
        Sprite = sprite;
    }

    #region IComparable implementation

    /// <summary>
    /// Orders wider formats first and, at equal width, higher weight first. A 510 banner against a
    /// 250 one gives 250 - 510, which is negative, so it sorts ahead. Objects of another type
    /// compare as equal.
    /// </summary>
    public int CompareTo(object obj)
    {
        OfferWallBannerCompleteInfo Banner = obj as OfferWallBannerCompleteInfo;

        if (Banner != null)
        {
            if (BannerInfo.Format.Width == Banner.BannerInfo.Format.Width)
            {
                return Banner.BannerInfo.Weight - this.BannerInfo.Weight;
            }
            else
            {
                return Banner.BannerInfo.Format.Width - this.BannerInfo.Format.Width;
            }
        }
        else
        {
            return 0;
        }
    }

    #endregion

    public OfferWallBannerInfo BannerInfo;
    public tk2dSprite Sprite;
}
