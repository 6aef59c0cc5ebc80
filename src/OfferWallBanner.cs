/*
 * Shows one offer banner. Init sets its image, its localized button label and the data a click
 * needs, and sends a show event when the banner info asks for it. A click opens the banner URL and
 * sends click statistics, including the number of banners on the wall.
 */
using UnityEngine;

public class OfferWallBanner : MonoBehaviour
{

    [SerializeField]
    private tk2dBaseSprite _sprite;
    [SerializeField]
    private tk2dUIItem _button;
    [SerializeField]
    private TextMeshController _text;

    OfferWallBannerInfo _info;

    private int _bannersCount;

    public void Init(OfferWallBannerCompleteInfo data, int bannersCount)
    {
        if (data.Sprite != null)
        {
            // Sprite id 0 is the only sprite in the collection the loader builds from this
            // banner's texture. Without a sprite, the prefab image stays.
            _sprite.SetSprite(data.Sprite.Collection, 0);
        }

        _info = data.BannerInfo;
		_text.Text = LangManager.GetText(LangElement.OfferWallDownloadButton);
        _text.Commit();
        _bannersCount = bannersCount;		
		if (data.BannerInfo.StatsSendShow) {
			CrossPromoAnalytics.SendEvent (CrossPromoAnalytics.GetEventJson ("show", AppController.GetInstance().OfferWallLoader.ClientInfo, _info));
		}
    }

    private void OnEnable()
    {
        _button.OnClickUIItem += Ontk2dButtonClick;
    }

    private void OnDisable()
    {
        _button.OnClickUIItem -= Ontk2dButtonClick;
    }

    private void Ontk2dButtonClick(tk2dUIItem obj)
    {
		Application.OpenURL (_info.Url);
		CrossPromoAnalytics.SendOfferWallClick(
			_info.ProjectSlug,
			_bannersCount);
		CrossPromoAnalytics.SendEvent (CrossPromoAnalytics.GetEventJson ("click", AppController.GetInstance().OfferWallLoader.ClientInfo, _info));
    }
}
