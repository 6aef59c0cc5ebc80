/*
 * Fills one friend row in the invite list. Load sets the names, keeps the uid and requests the
 * avatar. When the loader reports an avatar with the same id, the default picture gives way to it.
 * SetActive turns the invite button's collider on or off and picks its normal or gray look.
 */
using UnityEngine;

public class VkInviteFriendNode : MonoBehaviour {    
    public tk2dUIItem ActionButton;
    public GameObject DefaultPicture;
    
    public TextMeshController FirstName;
    public TextMeshController LastName;
    
    public GameObject PersonPicture;

    string _id;
    bool _isActive = true;

    public void Load(SocialProfile profile)
    {
        AppController.GetInstance().AvatarLoader.LoadAvatar(profile.PictureUrl, profile.Uid, false);
        FirstName.Text = profile.FirstName;
        FirstName.Commit();
        LastName.Text = profile.LastName;
        LastName.Commit();
        _id = profile.Uid;
        HideAv();
    }

    /// <summary>
    /// Subscribed only while enabled, so a row misses avatars loaded while it is disabled; enabling
    /// it again shows the default picture.
    /// </summary>
    void OnEnable()
    {
        HideAv();
        AppController.GetInstance().AvatarLoader.OnAvatarLoaded += AvatarLoader_OnAvatarLoaded;
    }

    void OnDisable()
    {
        AppController.GetInstance().AvatarLoader.OnAvatarLoaded -= AvatarLoader_OnAvatarLoaded;
    }

    void AvatarLoader_OnAvatarLoaded(LoadedAvatarData data)
    {
        // Every row receives every loaded avatar; only the row whose _id matches uses it.
        if(data.Texture != null)
            if(_id == data.Id)
            {
                PersonPicture.GetComponent<Renderer>().material.mainTexture = data.Texture;
                // Invoke looks the method up by name, so renaming ShowAv stops the avatar from
                // showing; the swap waits 0.5 seconds.
                Invoke("ShowAv", 0.5f);
            }
    }
    
    void ShowAv()
    {
        PersonPicture.SetActive(true);
        DefaultPicture.SetActive(false);
    }
    
    void HideAv()
    {
        PersonPicture.SetActive(false);
        DefaultPicture.SetActive(true);
    }

    public void SetActive(bool isActive)
    {
        _isActive = isActive;
        // Disabling the collider stops the button from receiving clicks while inactive.
        ActionButton.GetComponent<BoxCollider>().enabled = isActive;
        if(!isActive)
        {
            ActionButton.GetComponentInChildren<tk2dSprite>().SetSprite("InviteButtonGray");
            ActionButton.GetComponentInChildren<TextMeshController>().EffectColor = new Color(0.5f, 0.5f, 0.5f);
            ActionButton.GetComponentInChildren<TextMeshController>().RefreshEffect();
        }
        else
            ActionButton.GetComponentInChildren<tk2dSprite>().SetSprite("InviteButton");
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public string GetId()
    {
        return _id;
    }
}
