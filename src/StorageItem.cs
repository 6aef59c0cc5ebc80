/*
 * Shows one season slot: Initalize either fills it with the season's sprite, star count and
 * localized number, or shows the empty sprite, and a click on a filled slot opens the map at that
 * season.
 */
using UnityEngine;
public class StorageItem : MonoBehaviour {

    [SerializeField] private GameObject _emptySprite;
    [SerializeField] private tk2dSprite _itemSprite;
    [SerializeField] private TextMeshController _seasonScore;
    [SerializeField] private TextMeshController _seasonNumber;
    [SerializeField] private GameObject _counterBlock;
    [SerializeField] private tk2dUIItem MyButton;
    
    private int linkToLevel;

    /// <summary>
    /// The season argument is zero-based; the visible number and the value handed to the map are
    /// season + 1.
    /// </summary>
    public void Initalize(int season) {
        if (UserDataHolder.IsLevelPassed(season, 19)) {
            _counterBlock.SetActive(true);
            _emptySprite.SetActive(false);
            _itemSprite.gameObject.SetActive(true);

            string spriteName = AppController.GetInstance().GetItemStorageName(season);

            _itemSprite.SetSprite(spriteName);
            _seasonScore.Text = UserDataHolder.GetStarsForSeason(season).ToString() + "/60";
            _seasonScore.Commit();
            _seasonNumber.Text = string.Format(LangManager.GetText(LangElement.seasonCounter), season + 1);
            _seasonNumber.Commit();
            linkToLevel = season;

        } else {
            // The value -1 marks an empty slot, so OnLevelButtonPressed ignores clicks on it.
            linkToLevel = -1;
            _counterBlock.SetActive(false);
            _emptySprite.SetActive(true);
            _itemSprite.gameObject.SetActive(false);
        }
    }

    void OnEnable() {
        MyButton.OnClickUIItem += OnLevelButtonPressed;
    }

    void OnDisable() {
        MyButton.OnClickUIItem -= OnLevelButtonPressed;
    }

    private void OnLevelButtonPressed(tk2dUIItem obj) {
        if(linkToLevel != -1){
            // The season is stored one-based, so zero-based season 4 is handed over as 5.
            UserDataHolder.seasonFromCollection = linkToLevel+ 1;
            AppController.GetInstance().LoadSceneAsync("map");
        }
            
    }

}
