/*
 * Fetches the offer wall banner list, keeps the banners the wall can show, and turns each image
 * into a hidden tk2d sprite in LoadedBanners. Init must run before LoadOfferWall: it creates that
 * list, sets the cache folder, reads cache records from player prefs and drops expired ones.
 * LoadOfferWall is a coroutine that requests the list, trims it with CutBanners and loads images
 * one at a time. Each image comes from the disk cache when a record exists and is downloaded
 * otherwise. IsOfferWallReady reports when every expected banner has a sprite.
 */
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class OfferWallLoader : MonoBehaviour
{
    public List<OfferWallBannerCompleteInfo> LoadedBanners { get; private set; }
    public OfferWallClientInfo ClientInfo { get; private set; }

	bool _testMode = false; 
    int CLIENT_ID = 242;
    /// <summary>
    /// Cache records expire 30 days after the banner is loaded.
    /// </summary>
    readonly TimeSpan EXPIRATION_SPAN = new TimeSpan(30, 0, 0, 0);
    int _bannersToLoadCount;

    OfferWallCacheData _cacheData;

    string _cacheBannerPath;

    bool _isLoadingStarted = false;

    /// <summary>
    /// Read from the OFFERWALL_URL environment variable when it is set, with a local address as the
    /// fallback.
    /// </summary>
    public static string Url { get { return Environment.GetEnvironmentVariable("OFFERWALL_URL") ?? "http://127.0.0.1/v1"; } }

    public void Init()
    {
        LoadedBanners = new List<OfferWallBannerCompleteInfo>();
        _cacheBannerPath = Application.persistentDataPath + "/offerwall/";
        _cacheData = PlayerPrefsSaver.ReadOfferWallCacheData();
        CleanCache();
    }

    public System.Collections.IEnumerator LoadOfferWall()
    {
        // The flag is never cleared, so only the first call on an instance loads anything; later
        // calls end at once.
        if (!_isLoadingStarted)
        {
            _isLoadingStarted = true;
            LoadedBanners.Clear();

            StringBuilder sb = new StringBuilder();
            sb.Append(Url);
            sb.Append("?");
            sb.AppendFormat("clientId={0}&", CLIENT_ID);
            sb.AppendFormat("targetLocale={0}", LangManager.GetCurrentLanguageISO());

            List<OfferWallBannerInfo> banners = null;

            if (_testMode)
            {
                banners = new List<OfferWallBannerInfo>();
                PrepareTestBanners(banners);
            }
            else
            {
                WWW www = new WWW(sb.ToString());

                yield return www;

                // On a request error, banners stays null, nothing is loaded and IsOfferWallReady
                // stays false.
                if (String.IsNullOrEmpty(www.error))
                {
                    OfferWallServerResponce response = new OfferWallServerResponce();

                    response.ReadFromJson(new JsonObject.JSON(www.text));
                    banners = response.Banners;
                    ClientInfo = response.ClientInfo;
                }
            }
            if (banners != null)
            {
                List<OfferWallBannerInfo> bannersToLoad = CutBanners(banners);
                // The expected count is set before any image loads, so readiness stays false until
                // every kept banner has been added.
                _bannersToLoadCount = bannersToLoad.Count;

                yield return StartCoroutine(PreloadBanners(bannersToLoad));
            }
        }
    }

    private IEnumerator PreloadBanners(List<OfferWallBannerInfo> bannersToLoad)
    {
        foreach (OfferWallBannerInfo banner in bannersToLoad)
        {
            Texture2D tex = null;
            string cachedPath = GetCachedBannerPath(banner);
            bool isBannerCachedBefore = _cacheData.IsBannerCached(banner);
            if (isBannerCachedBefore)
            {
                tex = TryLoadBannerFromDisk(cachedPath, banner);
                // Each banner read from disk is followed by a half-second pause before the next
                // one.
                yield return new WaitForSeconds(0.5f);
            }
            else
            {
                WWW www = new WWW(banner.DisplayInfo.remotePath);

                yield return www;

                if (String.IsNullOrEmpty(www.error))
                {
                    tex = www.texture;
                }
                www.Dispose();
            }
            // A banner without a texture, after a failed download or read, is never added, so
            // IsOfferWallReady stays false for this load.
            if (tex != null)
            {
                PrepareBannerTexture(tex, banner);
                bool readyToReport = true;
                // Only newly downloaded images are written to disk. The record is renewed when the
                // file is written or already exists, and each renewal sets the expiry 30 days from
                // now and saves the cache data.
                if (!isBannerCachedBefore)
                {
                    readyToReport = TryWriteBannerToDisk(tex, banner, cachedPath);
                }
                if (readyToReport)
                {
                    _cacheData.ReportBannerLoaded(banner.ID, DateTime.Now + EXPIRATION_SPAN, cachedPath);
                    WriteCacheData();
                }
            }
        }
    }

    /// <summary>
    /// Reads the whole cached file and decodes it. The format size is only a starting size, since
    /// LoadImage replaces it with the image's own. Any exception is logged and yields null.
    /// </summary>
    private Texture2D TryLoadBannerFromDisk(string cachedPath, OfferWallBannerInfo banner)
    {
        Texture2D loadedTex = null;
        try
        {
            using (FileStream fileStream = File.OpenRead(cachedPath))
            {
                byte[] data = new byte[fileStream.Length];
                fileStream.Read(data, 0, data.Length);
                loadedTex = new Texture2D(banner.Format.Width, banner.Format.Height, TextureFormat.RGB24, false);
                loadedTex.LoadImage(data);
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
        return loadedTex;
    }

    /// <summary>
    /// Creates the cache folder if needed and saves the texture as a JPG at quality 85. An existing
    /// file counts as success without being rewritten; only an exception returns false.
    /// </summary>
    private bool TryWriteBannerToDisk(Texture2D tex, OfferWallBannerInfo banner, string path)
    {
        try
        {
            if (!Directory.Exists(_cacheBannerPath))
            {
                Directory.CreateDirectory(_cacheBannerPath);
            }

            if (!File.Exists(path))
            {
                byte[] EncodedTexture = tex.EncodeToJPG(85);
                using (FileStream stream = new FileStream(path, FileMode.Create))
                {
                    stream.Write(EncodedTexture, 0, EncodedTexture.Length);
                }
                return true;
            }
            else
            {
                return true;
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
        return false;
    }

    private void PrepareBannerTexture(Texture2D tex, OfferWallBannerInfo banner)
    {
        // The sprite uses one pixel per unit and a centre anchor, so a 510 by 205 texture gets
        // anchor (255, 102) through integer division.
        tk2dSpriteCollectionSize collectionSize = tk2dSpriteCollectionSize.PixelsPerMeter(1.0f);
        Rect spriteRect = new Rect(0, 0, tex.width, tex.height);
        Vector2 anchor = new Vector2(tex.width / 2, tex.height / 2);
        GameObject baseGameObj = tk2dSprite.CreateFromTexture(tex, collectionSize, spriteRect, anchor);
        // The sprite stays hidden until the wall uses it, and both the sprite and its collection
        // survive scene loads.
        baseGameObj.SetActive(false);
        baseGameObj.name = "offerwall-" + banner.ID.ToString();
        tk2dSprite sprite = baseGameObj.GetComponent<tk2dSprite>();

        DontDestroyOnLoad(sprite);
        DontDestroyOnLoad(sprite.Collection);

        LoadedBanners.Add(new OfferWallBannerCompleteInfo(banner, sprite));
    }

    private string GetCachedBannerPath(OfferWallBannerInfo info)
    {
        return _cacheBannerPath + (info.ID).ToString() + ".jpg";
    }

    public bool IsOfferWallReady()
    {
        // With no banners expected, the wall is never ready.
        if (_bannersToLoadCount > 0)
        {
            return _bannersToLoadCount == LoadedBanners.Count;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// After sorting by descending weight, one big banner is kept with up to six small ones. Two or
    /// more big ones keep only the top two, and with no big banner up to six small ones are kept.
    /// OfferWall.Init shows at most four small banners beside one big one.
    /// </summary>
    private List<OfferWallBannerInfo> CutBanners(List<OfferWallBannerInfo> banners)
    {
        banners.Sort();
        var outputBanners = new List<OfferWallBannerInfo>();
        var smallBanners = new List<OfferWallBannerInfo>();
        var bigBanners = new List<OfferWallBannerInfo>();
        SplitBanners(banners, smallBanners, bigBanners);
        int smallBannersCountToAdd = Mathf.Min(smallBanners.Count, 6);
        int bigBannersCountToAdd = Mathf.Min(bigBanners.Count, 2);
        if (bigBanners.Count > 0)
        {
            if (bigBanners.Count == 1)
            {
                outputBanners.Add(bigBanners[0]);
                AddBanners(outputBanners, smallBannersCountToAdd, smallBanners);
            }
            else
            {
                AddBanners(outputBanners, bigBannersCountToAdd, bigBanners);
            }
        }
        else
        {
            AddBanners(outputBanners, smallBannersCountToAdd, smallBanners);
        }
        return outputBanners;
    }

    /// <summary>
    /// Copies the first maxCount items; callers cap maxCount at the source count so the index stays
    /// in range.
    /// </summary>
    private void AddBanners(List<OfferWallBannerInfo> result, int maxCount, List<OfferWallBannerInfo> source)
    {
        for (int i = 0; i < maxCount; ++i)
        {
            result.Add(source[i]);
        }
    }

    private void SplitBanners(List<OfferWallBannerInfo> source, List<OfferWallBannerInfo> small, List<OfferWallBannerInfo> big)
    {
        foreach (OfferWallBannerInfo info in source)
        {
            // Codes other than the two known ones fall into the big list, because GetBannerType
            // reports them as big.
            switch (info.Format.GetBannerType())
            {
                case OfferWallBannerFormat.Size.Big510:
                    big.Add(info);
                    break;

                case OfferWallBannerFormat.Size.Small250:
                    small.Add(info);
                    break;
            }
        }
    }

    #region Caching

    private void WriteCacheData()
    {
        PlayerPrefsSaver.WriteOfferWallCacheData(_cacheData);
    }

    private void CleanCache()
    {
        // The expired entries leave the cache data with their files, so those banners load again.
        List<OfferWallCacheItem> toClean = _cacheData.GetExpiredBanners(DateTime.Now);
        foreach (OfferWallCacheItem item in toClean)
        {
            // The record is removed before the file delete, so it is dropped even when the delete
            // throws. The change reaches player prefs only with the next WriteCacheData.
            _cacheData.Items.Remove(item);
            try
            {
                File.Delete(item.Path);
                Debug.Log("delecte cahce");
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }

    #endregion

    #region Test

    /// <summary>
    /// Makes one big banner with weight 51 and three small ones with weight 50, and CutBanners
    /// keeps all four.
    /// </summary>
    private void PrepareTestBanners(List<OfferWallBannerInfo> source)
    {
        {
            for (int i = 0; i < 1; ++i)
            {
                OfferWallBannerInfo banner = new OfferWallBannerInfo();
                banner.Format.Code = "mobile-offerwall-510";
                banner.Format.Height = 205;
                banner.Format.Width = 510;
                banner.Weight = 51;
                source.Add(banner);
            }
        }
        {

            for (int j = 0; j < 3; ++j)
            {
                OfferWallBannerInfo banner = new OfferWallBannerInfo();
                banner.Format.Code = "mobile-offerwall-250";
                banner.Format.Height = 137;
                banner.Format.Width = 250;
                banner.Weight = 50;
                source.Add(banner);
            }
        }
    }

    #endregion
}
