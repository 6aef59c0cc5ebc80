using System;
using UnityEngine;

/// <summary>
/// A friend to invite: name, avatar and a toggle; every change of the toggle, by click or by
/// SetToggleState, raises OnFriendSelected with the friend's id and the new state (setting the
/// state it already has raises nothing).
/// </summary>
public class FriendInviteNode : MonoBehaviour
{
    public event Action<string, bool> OnFriendSelected;

    [SerializeField] private tk2dUIToggleButton _toggle;
    [SerializeField] private TextMeshController _nameTextMesh;
    [SerializeField] private GameObject _defaultAvatar;
    [SerializeField] private GameObject _personAvatar;

    private string _id;

    public void Load(SocialProfile profile)
    {
        _id = profile.Uid;
        _nameTextMesh.Text = profile.FirstName;
        _nameTextMesh.Commit();
        _personAvatar.SetActive(false);
        _defaultAvatar.SetActive(true);
        AppController.GetInstance().AvatarLoader.LoadAvatar(profile.PictureUrl, profile.Uid, true);
    }

    public void SetToggleState(bool state)
    {
        _toggle.IsOn = state;
    }

    private void OnEnable()
    {
        _toggle.OnToggle += Toggle_OnToggle;
        AppController.GetInstance().AvatarLoader.OnAvatarLoaded += AvatarLoader_OnAvatarLoaded;
    }

    private void OnDisable()
    {
        _toggle.OnToggle -= Toggle_OnToggle;
        AppController.GetInstance().AvatarLoader.OnAvatarLoaded -= AvatarLoader_OnAvatarLoaded;
    }

    private void Toggle_OnToggle(tk2dUIToggleButton toggle)
    {
        if (OnFriendSelected != null)
        {
            OnFriendSelected(_id, toggle.IsOn);
        }
    }

    private void AvatarLoader_OnAvatarLoaded(LoadedAvatarData data)
    {
        if (data.Texture != null && data.Id == _id)
        {
            _personAvatar.GetComponent<Renderer>().material.mainTexture = data.Texture;
            _personAvatar.SetActive(true);
            _defaultAvatar.SetActive(false);
        }
    }
}
