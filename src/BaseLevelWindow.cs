/*
 * Base for level windows that show stars, a score and a small friends leaderboard for one season
 * and level. Subclasses set _season and _level. The leaderboard is rebuilt whenever SocialWorker
 * reports friend scores for that same level and season.
 */
using UnityEngine;
using System.Linq;

public class BaseLevelWindow : BaseWindow
{
	[SerializeField]
	protected GameObject[] starsGameObject;
    [SerializeField]
    protected MiniTopStart _miniTop;
    [SerializeField]
    protected TextMeshController scoreText;
    [SerializeField]
	protected TextMeshController _headerTextMesh;
    [SerializeField]
    protected tk2dUIItem closeButton;

    protected int _level;
    protected int _season;
    protected SocialWorker _socialWorker;

	/// <summary>
	/// Turns on the first stars objects and turns off the rest. With three objects and stars 2,
	/// objects 0 and 1 are on and 2 is off; stars 0 or less hides all of them.
	/// </summary>
	protected void RefreshStarsGraphics(int stars)
	{
		for(int i=0;i<starsGameObject.Length;i++)
		{
			if(i<stars)
			{
				starsGameObject[i].SetActive(true);
			}
			else
			{
				starsGameObject[i].SetActive(false);
			}
		}
	}

    protected void RefreshMiniTop()
    {
        MiniTopPersonData user = new MiniTopPersonData();
        user.MakeDummy(0);

        user.Score = UserDataHolder.GetScoreForLevel(_season, _level);

        // Stays null when the user is not logged in or no friend scores are cached, and in that
        // case the mini top receives null.
        MiniTopPersonData[] miniTopData = null;
        if (_socialWorker.IsLogined())
        {
            SocialProfile profile = _socialWorker.GetCurrentSocialProfile();
            if (profile != null)
            {
                user.Name = profile.Name;
                user.PictureUrl = profile.PictureUrl;
                user.Id = profile.Uid;
            }

            var scoreRecord = _socialWorker.GetCachedFriendsScore(_season, _level);
            if (scoreRecord != null)
            {
                miniTopData = scoreRecord.GetMiniTopPersonData().ToArray();
            }
        }
      
        _miniTop.Init(user, miniTopData);
    }

    protected virtual void OnEnable()
    {
        FindSocialWorker();
        _socialWorker.OnFriendScoreRecieved += OnFriendScoreRecieved;
        closeButton.OnClickUIItem += OnCloseButtonPressed;
    }

    protected virtual void OnDisable()
    {
        // _socialWorker was set by FindSocialWorker in OnEnable, which runs before OnDisable.
        _socialWorker.OnFriendScoreRecieved -= OnFriendScoreRecieved;
        closeButton.OnClickUIItem -= OnCloseButtonPressed;
    }

    protected void FindSocialWorker()
    {
        if(_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    private void OnFriendScoreRecieved(FriendsLevelScore score)
    {
        // Scores for any other level or season are ignored.
        if(score != null && score.Level == _level && score.Season == _season)
        {
            RefreshMiniTop();
        }
    }

    /// <summary>
    /// Does nothing here; subclasses override it to react to the close button.
    /// </summary>
    protected virtual void OnCloseButtonPressed(tk2dUIItem obj)
    {

    }
}
