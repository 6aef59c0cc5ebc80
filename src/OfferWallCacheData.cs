/*
 * Holds cached offer-wall banner entries (id, expiration text, path) and round-trips them through
 * JSON under the "items" key. ReportBannerLoaded adds or refreshes an entry after a download.
 * IsBannerCached looks an entry up by id, and GetExpiredBanners lists entries whose expiration
 * falls before a given time.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

public class OfferWallCacheData {
    const string ITEMS = "items";

    string _cacheBannerPath;

    public List<OfferWallCacheItem> Items;

    public OfferWallCacheData(){
        Items = new List<OfferWallCacheItem>();
    }
    
    /// <summary>
    /// Appends to Items instead of replacing it, so reading into a non-empty instance keeps the
    /// earlier entries.
    /// </summary>
    public void ReadFromJson(JsonObject.JSON json) {        
        foreach (JsonObject.JSON item in json.ToArray<JsonObject.JSON>(ITEMS)) {            
            OfferWallCacheItem cacheItem = new OfferWallCacheItem();
            cacheItem.ReadFromJson(item);
            Items.Add(cacheItem);
        }
    }
    
    public JsonObject.JSON ToJsonObject() {
        JsonObject.JSON json = new JsonObject.JSON();
        List<JsonObject.JSON> list = new List<JsonObject.JSON>();

        foreach (OfferWallCacheItem item in Items) {
            list.Add(item.ToJsonObject());
        }

        json.fields.Add(ITEMS, list.ToArray());

        return json;
    }

    /// <summary>
    /// Matches on banner ID alone.
    /// </summary>
    public bool IsBannerCached (OfferWallBannerInfo info) {
        foreach(OfferWallCacheItem i in Items) {
            if(i.ID == info.ID) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An entry whose date text fails to parse is never reported as expired, and a time equal to
    /// the expiration does not count.
    /// </summary>
    public List<OfferWallCacheItem> GetExpiredBanners(DateTime toTime) {
        List<OfferWallCacheItem> expired = new List<OfferWallCacheItem>();
        foreach(OfferWallCacheItem i in Items) {
            DateTime date;
            if(DateTime.TryParse(i.ExpirationDate, out date)) {
                if(toTime > date) {
                    expired.Add(i);
                }
            }
        }
        return expired;
    }

    /// <summary>
    /// Every entry with a matching id gets the new expiration. The path is stored only when a new
    /// entry is created, so an existing entry keeps its first path.
    /// </summary>
    public void ReportBannerLoaded(int bannerId, DateTime expirationDate, string path) {
        bool exist = false;
        foreach(OfferWallCacheItem i in Items) {
            if(i.ID == bannerId) {
                i.ExpirationDate = expirationDate.ToString("yyyy.MM.dd HH:mm:ss");
                exist = true;
            }
        }

        if(!exist) {
            OfferWallCacheItem nItem = new OfferWallCacheItem();
            nItem.ExpirationDate = expirationDate.ToString("yyyy.MM.dd HH:mm:ss");
            nItem.ID = bannerId;
            // The path given is the banner's cache file: the cache folder plus id and .jpg.
            nItem.Path = path;

            Items.Add(nItem);
        }
    }
}

/// <summary>
/// One cache entry; its JSON keys are "id", "expiration_day" and "path".
/// </summary>
public class OfferWallCacheItem {
    const string ID_KEY = "id";
    const string EXPIRATION_DAY_KEY = "expiration_day";
    const string PATH_KEY = "path";

    public int ID;
    public string ExpirationDate;
    public string Path;
        
    public void ReadFromJson(JsonObject.JSON json) {        
        ID = json.ToInt(ID_KEY);
        ExpirationDate = json.ToString(EXPIRATION_DAY_KEY);
        Path = json.ToString(PATH_KEY);
    }
    
    public JsonObject.JSON ToJsonObject() {
        JsonObject.JSON json = new JsonObject.JSON();
        json.fields.Add(ID_KEY, ID);
        json.fields.Add(EXPIRATION_DAY_KEY, ExpirationDate);
        json.fields.Add(PATH_KEY, Path);
        return json;
    }
}
