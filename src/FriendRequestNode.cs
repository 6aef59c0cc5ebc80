/*
 * Shows one friend entry while that friend's avatar loads in the background. The shared
 * AvatarLoader reports every finished avatar to every subscribed node, and each node keeps only
 * the one whose Id matches its profile.
 */
using UnityEngine;

/// <summary>
/// An app friend to ask for lives or moves: name, avatar and a check box that Selected reads and
/// sets. A node starts selected.
/// </summary>
public class FriendRequestNode : MonoBehaviour
{
    [SerializeField] private tk2dUIToggleButton _toggle;
    [SerializeField] private TextMeshController _nameTextMesh;
    [SerializeField] private GameObject _defaultAvatar;
    [SerializeField] private GameObject _personAvatar;

    public SocialProfile CurrentProfile { get; private set; }

    public bool Selected
    {
        get { return _toggle.IsOn; }
        set { _toggle.IsOn = value; }
    }

    public void Init(SocialProfile profile)
    {
        CurrentProfile = profile;
        Selected = true;
        _nameTextMesh.Text = profile.FirstName;
        _nameTextMesh.Commit();
        _personAvatar.SetActive(false);
        _defaultAvatar.SetActive(true);
        // The default avatar shows until OnAvatarLoaded delivers a matching texture.
        AppController.GetInstance().AvatarLoader.LoadAvatar(profile.PictureUrl, profile.Uid, true);
    }

    private void OnEnable()
    {
        // Subscribed only while enabled; an avatar that finishes while the node is disabled is
        // missed, and the default avatar stays.
        AppController.GetInstance().AvatarLoader.OnAvatarLoaded += AvatarLoader_OnAvatarLoaded;
    }

    private void OnDisable()
    {
        AppController.GetInstance().AvatarLoader.OnAvatarLoaded -= AvatarLoader_OnAvatarLoaded;
    }

    private void AvatarLoader_OnAvatarLoaded(LoadedAvatarData data)
    {
        // Every node gets every loaded avatar, so the Uid check and the non-null texture decide
        // whether this node swaps its picture.
        if (data.Texture != null && CurrentProfile != null && data.Id == CurrentProfile.Uid)
        {
            _personAvatar.GetComponent<Renderer>().material.mainTexture = data.Texture;
            _personAvatar.SetActive(true);
            _defaultAvatar.SetActive(false);
        }
    }
}
