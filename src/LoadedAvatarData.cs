using UnityEngine;

/// <summary>
/// An avatar AvatarLoader has loaded, with the id it was asked for.
/// </summary>
public class LoadedAvatarData
{
    public string Id;
    public Texture2D Texture;
}
