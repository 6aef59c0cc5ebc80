/*
 * Shows one reward: a coin amount such as "+50" for non-bonus data, or the single or double bonus
 * node for bonus data with one or two bonuses.
 */
using UnityEngine;


public class RewardNode : MonoBehaviour
{
	[SerializeField] private BonusRewardNode _singeBonus;
	[SerializeField] private BonusRewardNode _doubleBonus;
	[SerializeField] private GameObject _coinsGroup;
	[SerializeField] private GUILocalizedText _coinsLocalization;
	[SerializeField] private TextMeshController _coinsCount;

	public void Initalize(RewardData data)
	{
		if(!data.IsBonus)
		{
			_singeBonus.Hide();
			_doubleBonus.Hide();
			_coinsGroup.SetActive(true);
			_coinsLocalization.UpdateText(null);
			_coinsCount.Text = string.Format("+{0}",data.Coins);
			_coinsCount.Commit();
		}
		else
		{
			_coinsGroup.SetActive(false);

			// With any other bonus count neither bonus node is changed, while the coins group
			// stays hidden.
			if(data.Bonuses.Count == 1)
			{
				_singeBonus.Show(data.Bonuses);
				_doubleBonus.Hide();
			}
			else if(data.Bonuses.Count == 2)
			{
				_doubleBonus.Show(data.Bonuses);
				_singeBonus.Hide();
			}
		}
	}


}
