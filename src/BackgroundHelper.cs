using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Gives the season backgrounds to the map and the level. The backgrounds are art that does not
/// ship here, so every season gets the same blank collection, found at once in the local cache.
/// </summary>
public class BackgroundHelper : MonoBehaviour
{
    private static BackgroundHelper _instance;

    public event Action<tk2dSpriteCollectionData, int, BackgroundLoadSource, bool> OnBackgroundLoaded;
    public event Action<tk2dSpriteCollectionData, int> OnBackgroundDummyDisplay;

    private tk2dSpriteCollectionData _blank;

    public static BackgroundHelper GetInstance()
    {
        return _instance;
    }

    private void Awake()
    {
        _instance = this;
        GameObject blank = new GameObject("background_blank");
        blank.transform.parent = transform;
        _blank = blank.AddComponent<tk2dSpriteCollectionData>();
    }

    public BackgroundLoadSource GetBackgroundSource(int season)
    {
        return BackgroundLoadSource.AssetBundleCache;
    }

    public tk2dSpriteCollectionData GetDummyBackground()
    {
        return _blank;
    }

    public IEnumerator LoadBackground(int season, bool fromStart)
    {
        yield return null;
        if (OnBackgroundLoaded != null)
        {
            OnBackgroundLoaded(_blank, season, GetBackgroundSource(season), fromStart);
        }
    }

    public IEnumerator AdditionalCache(int season)
    {
        yield break;
    }
}
