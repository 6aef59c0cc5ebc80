using UnityEngine;

/// <summary>
/// A person on a mini top: Initialize shows the default avatar (the person's SpriteName when it
/// has one) and forgets the person id; a subclass sets _personId for a real person, and then
/// OnAvatarLoaded shows a loaded picture whose id matches it.
/// </summary>
public class BaseMiniTopItem : MonoBehaviour
{
    [SerializeField] protected TextMeshController _scoreTextMesh;
    [SerializeField] protected tk2dSprite _defaultAvatar;
    [SerializeField] protected GameObject _personAvatar;

    protected string _personId;

    public virtual void Initialize(MiniTopPersonData person)
    {
        _personId = null;
        _defaultAvatar.gameObject.SetActive(true);
        _personAvatar.SetActive(false);
        if (person != null && !string.IsNullOrEmpty(person.SpriteName))
        {
            _defaultAvatar.SetSprite(person.SpriteName);
        }
    }

    public void OnAvatarLoaded(LoadedAvatarData data)
    {
        if (data.Texture != null && !string.IsNullOrEmpty(_personId) && data.Id == _personId)
        {
            _personAvatar.GetComponent<Renderer>().material.mainTexture = data.Texture;
            _personAvatar.SetActive(true);
            _defaultAvatar.gameObject.SetActive(false);
        }
    }
}
