/*
 * Shows a reward popup whose content comes from one of three entry points. Init passes RewardData
 * to the reward node and stores the close callback, VideoRewardInit switches to a lives or moves
 * graphic, and InitUnlimLives swaps in the unlimited-lives art. Both buttons close it, running
 * OnWindowClose and then the callback. RewardData describes either a bonus list or a coin amount.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RewardWindow : BaseWindow
{
    public tk2dUIItem CloseButton;

    Action _callback;

    [SerializeField]
    private RewardNode _rewardNode;

    public tk2dUIItem GetButton;

    public GameObject[] windowTexts;

    public GameObject doubleGroup;
    public GameObject liveReward;
    public GameObject movesReward;

    public tk2dSprite farmerSprite;

    public void Init(RewardData data, Action callback)
    {
        _callback = callback;
        _rewardNode.Initalize(data);
    }

    /// <summary>
    /// A variant other than Lives or Moves only changes the farmer sprite.
    /// </summary>
    public void VideoRewardInit(AdRewardResults variant)
    {
        farmerSprite.SetSprite("fermer_good");

        switch (variant)
        {
            case AdRewardResults.Lives:
                doubleGroup.SetActive(false);
                liveReward.SetActive(true);
                movesReward.SetActive(false);

                break;

            case AdRewardResults.Moves:
                doubleGroup.SetActive(false);
                liveReward.SetActive(false);
                movesReward.SetActive(true);
                // Records in UserDataHolder that the moves reward from a video has been granted.
                UserDataHolder.movesForVideoObtained = true;
                break;
        }
    }

    private void Start()
    {
        foreach (GameObject text in windowTexts)
        {
            text.GetComponent<TextMeshController>().ChangeFontOfText();
        }
    }

    public void InitUnlimLives()
    {
        // Children are looked up by path under "Background", so renaming them in the prefab breaks
        // these lookups.
        gameObject.transform.Find("Background").gameObject.transform.Find("DoubleGroup").gameObject.SetActive(false);
        gameObject.transform.Find("Background").gameObject.transform.Find("Farmer").GetComponent<tk2dSprite>().SetSprite("fermer_good");
        gameObject.transform.Find("Background").gameObject.transform.Find("Light").GetComponent<tk2dSprite>().SetSprite("Unlim_big");
    }

    private void OnEnable()
    {
        CloseButton.OnClickUIItem += OnButtonClosePressed;
        GetButton.OnClickUIItem += OnButtonClosePressed;
    }

    private void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnButtonClosePressed;
        GetButton.OnClickUIItem -= OnButtonClosePressed;
    }

    /// <summary>
    /// Virtual so that a subclass can change what either button does.
    /// </summary>
    protected virtual void OnButtonClosePressed(tk2dUIItem obj)
    {
        CloseWindow();
    }

    void CloseWindow()
    {
        OnWindowClose();
        if (_callback != null)
        {
            _callback();
        }        
    }
}

public class RewardData
{

    public RewardData(List<BonusRewardData> bonuses)
    {
        Bonuses = bonuses;
        IsBonus = true;
    }

    /// <summary>
    /// Each package holds two bonus types at that package's size constant. An unlisted type leaves
    /// an empty list that still counts as a bonus.
    /// </summary>
    public RewardData(BonusPackageType type)
    {
            Bonuses = new List<BonusRewardData>();
            IsBonus = true;

            switch (type)
            {
                case BonusPackageType.Package1:
                    Bonuses.Add(new BonusRewardData( BonusTypes.SingleTile, Constants.PACKAGE_1_SIZE));
                    Bonuses.Add(new BonusRewardData(BonusTypes.LineVertical, Constants.PACKAGE_1_SIZE));
                    break;
                case BonusPackageType.Package2:
                    Bonuses.Add(new BonusRewardData(BonusTypes.Mixer, Constants.PACKAGE_2_SIZE));
                    Bonuses.Add(new BonusRewardData(BonusTypes.SingleTile, Constants.PACKAGE_2_SIZE));
                    break;
                case BonusPackageType.Package3:
                    Bonuses.Add(new BonusRewardData(BonusTypes.Mixer, Constants.PACKAGE_3_SIZE));
                    Bonuses.Add(new BonusRewardData(BonusTypes.LineVertical, Constants.PACKAGE_3_SIZE));
                    break;

            }
    }

    /// <summary>
    /// Coin rewards leave Bonuses null, so readers should check IsBonus first.
    /// </summary>
    public RewardData(int coins)
    {
        IsBonus = false;
        Coins = coins;
    }

    public bool IsBonus { get; private set; }
    public List<BonusRewardData> Bonuses;
    public int Coins;
}
