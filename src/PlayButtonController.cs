/*
 * Controls one map level button: its number text, its sprite chosen by active state, and its star
 * icons. Normal levels show a one-based global number and open according to the player's progress.
 * Bonus levels show the stars needed for their bag and open by conch count.
 */
using UnityEngine;

public class PlayButtonController : MonoBehaviour {
	public TextMesh LevelNumberTextMesh;
	public tk2dSprite MainSprite;
	public int LevelNumber;
	public int SeasonNumber;
	private bool _isActiveButton;
	public tk2dSprite LockIcon;
	public GameObject[] Stars;
	
	void Start () {
		SetLevelNumber(SeasonNumber, LevelNumber);
	}
	
	public void SetLevelNumber(int seasonNumber, int levelNumber) {
		LevelNumber = levelNumber;
		SeasonNumber = seasonNumber;
		
		RefreshText();
	}
	
	private void RefreshText(){
		// One-based display: level index 4 in season 0 shows 5, and each later season adds
		// MAX_LEVEL_IN_SEASON.
		LevelNumberTextMesh.text = (LevelNumber + 1 + SeasonNumber * Constants.MAX_LEVEL_IN_SEASON).ToString();
	}
	
	public void SetBonusLevelNumber(int seasonNumber, int levelNumber) {
		LevelNumber = levelNumber;
		SeasonNumber = seasonNumber;
		
		LevelNumberTextMesh.text = UserDataHolder.GetStarsForBag(levelNumber).ToString();
	}
	
	/// <summary>
	/// The button is active when the progress season is past this button's season, or is the same
	/// season with levelIndex at least LevelNumber. Progress (0, 3) opens levels 0 to 3 of season
	/// 0.
	/// </summary>
	public bool SetLevelActive(int seasonIndex, int levelIndex) {
		_isActiveButton = false;
		
		if(seasonIndex > SeasonNumber) {
			_isActiveButton = true;
		}else if(seasonIndex == SeasonNumber){
			if(levelIndex >= LevelNumber) {
				_isActiveButton = true;
			}
		}
		
		RefreshGraphics();
		RefreshStars(UserDataHolder.GetStarsForLevel(SeasonNumber, LevelNumber));
		
		return _isActiveButton;
	}

	public bool SetLevelActiveForPaywall() {
		_isActiveButton = true;
		
		return _isActiveButton;
	}
	
	public void SetBonusLevelActive(int conches) {
		_isActiveButton = GetBonusLevelOpenedState(conches);
		
		RefreshGraphics();
	}
	
	public int GetLevelNumber() {
		return LevelNumber;
	}
	
	public int GetSeasonNumber() {
		return SeasonNumber;
	}
	
	/// <summary>
	/// Zero-based counterpart of the displayed number.
	/// </summary>
	public int GetLevelNumeration() {
		return SeasonNumber * Constants.MAX_LEVEL_IN_SEASON + LevelNumber;
	}
	
	public bool GetBonusLevelOpenedState(int conches) {
		// Bonus level n opens at (n + 1) times CONCHES_TO_BOUNS conches, so level 0 needs one
		// multiple.
		if((LevelNumber + 1) *Constants.CONCHES_TO_BOUNS <= conches) {
			return true;
		}else {
			return false;
		}
	}
	
	public bool GetActiveState() {
		return _isActiveButton;
	}
	
	private void RefreshGraphics() {
		// LevelNumber 19 gets cap_main whether or not it is active.
		if(LevelNumber == 19) {
			MainSprite.SetSprite("cap_main");
		}else if(_isActiveButton) {
			MainSprite.SetSprite("cap_passed");
		}else {
			MainSprite.SetSprite("cap_closed");
		}
	}
	
	/// <summary>
	/// Lights the first starsNumber stars; a count above the array length lights all of them, and
	/// zero or less lights none.
	/// </summary>
	public void RefreshStars(int starsNumber) {
		for(int i = 0; i < Stars.Length; i++){
			if(i < starsNumber) {
				Stars[i].SetActive(true);
			}else {
				Stars[i].SetActive(false);
			}
		}
	}
}
