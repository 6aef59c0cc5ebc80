/*
 * Lays out the offer wall window from banners that are already loaded. Init removes the previous
 * banner objects under Ancor and splits the input by format into big and small lists. It caps how
 * many of each are shown, then places big buttons in a column with small ones in a two-column grid
 * below. Each row grows Background, and the final height sets how far the window is lifted. The
 * close handler is attached only while the window is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class OfferWall : BaseWindow
{
    public GameObject BigButton;
    public GameObject SmallButton;
    public Transform Ancor;
    public tk2dSlicedSprite Background;
    public tk2dUIItem CloseButton;

    const int BigBunnersMax = 2;
    const int SmallBunnersMax = 6;

    List<OfferWallBannerCompleteInfo> _bunners;

    public void Init(List<OfferWallBannerCompleteInfo> bunners)
    {
        gameObject.transform.position = Vector3.zero;
        if (Ancor.childCount > 0)
        {
            foreach (Transform child in Ancor)
            {
                GameObject.Destroy(child.gameObject);
            }
        }

        // Height restarts at 65 so the rows added below don't stack on the size left by a previous
        // Init.
        Background.dimensions = new Vector2(Background.dimensions.x, 65);

        List<OfferWallBannerCompleteInfo> BigBunners = new List<OfferWallBannerCompleteInfo>();
        List<OfferWallBannerCompleteInfo> SmallBunners = new List<OfferWallBannerCompleteInfo>();
        foreach (OfferWallBannerCompleteInfo Banner in bunners)
        {
            switch (Banner.BannerInfo.Format.GetBannerType())
            {
                case OfferWallBannerFormat.Size.Big510:
                    BigBunners.Add(Banner);
                    break;

                case OfferWallBannerFormat.Size.Small250:
                    SmallBunners.Add(Banner);
                    break;
            }
        }
        _bunners = bunners;
        int ReadyBunners = BigBunners.Count;
        int ReadySmallBunners = SmallBunners.Count;

        // Small slots are what is left of six after two per big banner, and none when exactly two
        // big ones are shown. For example, one big banner leaves 6 - 2 = 4 small slots, and no big
        // banner leaves 6.
        int MaxSmallBunners = ReadyBunners == BigBunnersMax ? 0 : SmallBunnersMax - ReadyBunners * BigBunnersMax;

        ReadyBunners = ReadyBunners > BigBunnersMax ? BigBunnersMax : ReadyBunners;
        ReadySmallBunners = ReadySmallBunners > MaxSmallBunners ? MaxSmallBunners : ReadySmallBunners;

        for (int i = 0; i < ReadyBunners; i++)
        {
            GameObject Banner = GameObject.Instantiate(BigButton);
            Banner.transform.parent = Ancor;
            Banner.transform.localPosition = new Vector3(0, -160 - i * 240, -1);
            // Each big banner sits 240 units below the previous one and adds 243 to the background
            // height.
            Background.dimensions = new Vector2(Background.dimensions.x, Background.dimensions.y + 240 + 3);
            Banner.GetComponent<OfferWallBanner>().Init(BigBunners[i], ReadyBunners + ReadySmallBunners);
        }

        // Small banners share the wall with a big one only when exactly one big banner is shown,
        // so the grid starts one 240-unit row below the -125 used without it.
        int pos = ReadyBunners == 0 ? -125 : -365;
        for (int i = 0; i < ReadySmallBunners; i++)
        {
            GameObject Banner = GameObject.Instantiate(SmallButton);
            Banner.transform.parent = Ancor;
            int offset = i % 2 == 0 ? -1 : 1;
            // An even index opens a new row of two. It adds 168 to the background, and from the
            // second row on it moves the row 164 lower.
            if (i % 2 == 0)
            {
                Background.dimensions = new Vector2(Background.dimensions.x, Background.dimensions.y + 165 + 3);
                if (i > 1)
                {
                    pos += (-161 - 3);
                }
            }

            Banner.transform.localPosition = new Vector3(offset * (125 + 6), pos, -1);
            // A last banner alone in its row is centred. With three small banners, index 2 goes to
            // x = 0.
            if (i == ReadySmallBunners - 1 && i % 2 == 0)
            {
                Banner.transform.localPosition = new Vector3(0, pos, -1);
            }
            Banner.GetComponent<OfferWallBanner>().Init(SmallBunners[i], ReadyBunners + ReadySmallBunners);
        }

        // The window was set to zero above, so it ends up raised by half the final background
        // height minus 8.
        gameObject.transform.position = new Vector3(gameObject.transform.position.x,
                                                    gameObject.transform.position.y + Background.dimensions.y / 2 - 8,
                                                    gameObject.transform.position.z);
    }

    private void OnEnable()
    {
        CloseButton.OnClickUIItem += CloseButtonPressed;
    }

    private void OnDisable()
    {
        CloseButton.OnClickUIItem -= CloseButtonPressed;        
    }

    private void CloseButtonPressed(tk2dUIItem tk2dUiItem)
    {
        OnWindowClose();
    }
}
