using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads avatar pictures by URL and reports each through OnAvatarLoaded with the id it was asked
/// for; a failed load reports a null texture. Pictures asked with cache = true are kept by id and
/// reported from memory the next time. Every report comes on a later frame, also from memory, as
/// MiniTopStart asks before it sets up its items.
/// </summary>
public class AvatarLoader : MonoBehaviour
{
    public event Action<LoadedAvatarData> OnAvatarLoaded;

    private readonly Dictionary<string, Texture2D> _cache = new Dictionary<string, Texture2D>();

    public void LoadAvatar(string url, string id, bool cache)
    {
        StartCoroutine(Load(url, id, cache));
    }

    private IEnumerator Load(string url, string id, bool cache)
    {
        Texture2D texture;
        if (_cache.TryGetValue(id, out texture))
        {
            yield return null;
        }
        else
        {
            WWW www = new WWW(url);
            yield return www;
            texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
            if (cache && texture != null)
            {
                _cache[id] = texture;
            }
        }
        Report(id, texture);
    }

    private void Report(string id, Texture2D texture)
    {
        if (OnAvatarLoaded != null)
        {
            OnAvatarLoaded(new LoadedAvatarData { Id = id, Texture = texture });
        }
    }
}
