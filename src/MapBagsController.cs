using UnityEngine;

/// <summary>
/// The map's star bags of a season: bag i opens at 15 * (i + 1) stars; each shows whether it is
/// open and the season's stars against its need.
/// </summary>
public class MapBagsController : MonoBehaviour
{
    public tk2dSprite[] Bags;
    public TextMesh[] BagStars;

    public void RefreshBags(int season)
    {
        int stars = UserDataHolder.GetStarsForSeason(season);
        for (int i = 0; i < Bags.Length; i++)
        {
            Bags[i].SetSprite(UserDataHolder.GetBagState(season, i) ? "bag_open" : "bag_closed");
            BagStars[i].text = string.Format("{0}/{1}", Mathf.Min(stars, UserDataHolder.GetStarsForBag(i)), UserDataHolder.GetStarsForBag(i));
        }
    }
}
