/*
 * Base for windows that show which friend helps in a season and that start a battle from the play
 * button. The helper is either the built-in mermaid bot, shown with a fixed sprite and a localised
 * name, or a social friend whose avatar is loaded through the shared AvatarLoader. A loaded
 * picture replaces the default sprite only when its id matches the friend last requested.
 */
using UnityEngine;

public class BaseFriendHelpWindow : BaseInfoWindow
{
    public TextMeshController FriendName;
    public tk2dSprite DefaultAvatar;
    public GameObject PersonAvatar;
    protected AvatarLoader _loader;
    protected string _friendId;
    public tk2dUIItem ButtonPlay;

    /// <summary>
    /// Returns true for any non-empty helper id, even when no friend in the progress list has that
    /// id. In that case the avatar and name are left unchanged.
    /// </summary>
    protected bool GetHelperFriend(int season)
    {
        var id = ViralController.GetFriendHelper(season);
        Debug.Log(id);
        if (!string.IsNullOrEmpty(id))
        {
            if (id == "mermaid")
            {
                LoadMermaidAvatar();
            }
            else
            {
                foreach(var curFriend in AppController.GetInstance().SocialWorker.GetFriendsProgress())
                {
                    if(curFriend.profile.Uid == id)
                    {
                        LoadPersonAvatar(curFriend.profile);
                        break;
                    }
                }
            }

            return true;
        }

        return false;
    }

    protected void LoadMermaidAvatar()
    {
        DefaultAvatar.SetSprite("avatarMermaid1");
        PersonAvatar.SetActive(false);
        FriendName.Text = LangManager.GetText(LangElement.bot_name1);
        FriendName.Commit();
    }

    protected void LoadPersonAvatar(SocialProfile profile)
    {
        FindAvatarLoader();
       // The id is stored before the load so that OnAvatarLoaded can match the loaded result to
       // this friend.
       _friendId = profile.Uid;
        _loader.LoadAvatar(profile.PictureUrl,_friendId,true);
        FriendName.Text =  profile.FirstName;
        FriendName.Commit();
    }

    protected void FindAvatarLoader()
    {
        // The loader is fetched on first use and cached, so OnEnable and OnDisable both work
        // before any avatar is loaded.
        if (_loader == null)
        {
            _loader = AppController.GetInstance().AvatarLoader;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        FindAvatarLoader();
        _loader.OnAvatarLoaded += OnAvatarLoaded;
        ButtonPlay.OnClickUIItem += OnPlayButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        FindAvatarLoader();
        _loader.OnAvatarLoaded -= OnAvatarLoaded;
        ButtonPlay.OnClickUIItem -= OnPlayButtonPressed;
    }

    private void OnAvatarLoaded(LoadedAvatarData data)
    {
        // Results for other ids, or results with no texture, are ignored, which keeps the default
        // sprite visible.
        if(data.Texture != null && data.Id == _friendId)
        {
            DefaultAvatar.gameObject.SetActive(false);
            PersonAvatar.SetActive(true);
            PersonAvatar.GetComponent<Renderer>().material.mainTexture = data.Texture;
        }
    }

    protected virtual void OnPlayButtonPressed(tk2dUIItem obj)
    {
        AppController.GetInstance().StartBattle();
        OnWindowClose();
    }
}
