/*
 * Fills fixed icon and count slots from a list of bonus rewards, mapping each bonus type to a
 * sprite name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows rewarded boosters: one icon and one "xN" count per bonus, in the order given.
/// </summary>
public class BonusRewardNode : MonoBehaviour
{
    [SerializeField] private tk2dSprite[] _icons;
    [SerializeField] private TextMeshController[] _counts;

    public void Show(List<BonusRewardData> bonuses)
    {
        gameObject.SetActive(true);
        // bonuses.Count must not exceed the lengths of _icons and _counts. Slots past Count are
        // not touched.
        for (int i = 0; i < bonuses.Count; i++)
        {
            _icons[i].SetSprite(GetSpriteName(bonuses[i].Type));
            _counts[i].Text = "x" + bonuses[i].Count;
            _counts[i].Commit();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Any type other than LineVertical and Mixer gets the hayfork sprite.
    /// </summary>
    private static string GetSpriteName(BonusTypes type)
    {
        switch (type)
        {
            case BonusTypes.LineVertical: return "gameview_buster_plow";
            case BonusTypes.Mixer: return "gameview_buster_tornado";
            default: return "gameview_buster_hayfork";
        }
    }
}
