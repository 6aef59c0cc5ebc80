using System;
using UnityEngine;

/// <summary>
/// Shows a cross-promotion banner from the offer-wall banners loaded before, while today's cross
/// promo has not been used up (showing it uses it up); the callback gets whether Play was pressed and the promoted project,
/// or (false, "") when nothing was shown.
/// </summary>
public class CrossPromo : MonoBehaviour
{
    public void ShowCachedBanner(Action<bool, string> callback)
    {
        AppController app = AppController.GetInstance();
        CrossPromoType type = UserDataHolder.GetCrossPromoData();
        if (type == CrossPromoType.None || app.OfferWallLoader.LoadedBanners.Count == 0)
        {
            callback(false, string.Empty);
            return;
        }
        OfferWallBannerCompleteInfo banner = app.OfferWallLoader.LoadedBanners[0];
        CrossPromoWindow window = app.WindowsController.ShowWindow<CrossPromoWindow>(WindowType.CrossPromo);
        window.GooglePlayURL = banner.BannerInfo.Url;
        window.AppStoreURL = banner.BannerInfo.Url;
        window.SetPromoPicture(banner.Sprite.Collection);
        // The window marks its own promo used; the one that was due is marked here.
        window.SetCallback(play =>
        {
            UserDataHolder.ConsumeCrossPromo(type);
            callback(play, banner.BannerInfo.ProjectSlug);
        });
    }
}
