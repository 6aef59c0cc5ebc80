/*
 * Supplies the image references that social wall posts attach. Each getter taking a network type
 * returns a VK photo id for VK. For other networks it returns a web image address chosen by the
 * current language, with Russian picking a different folder or variant. Collection pictures
 * instead come from a JSON text resource parsed into PostPictureData, one entry per season, with
 * the ok address built from the season number. The fool's-day getter draws a new random picture on
 * each call. The getters are static and keep no state between calls.
 */
using System;
using JsonObject;

/// <summary>
/// Holds one picture entry: a VK photo id, a default address and per-language addresses. It also
/// holds ok, which the caller fills rather than the JSON.
/// </summary>
public class PostPictureData {
  public string vk;
  public string url;
  
  public string url_en;
  public string url_ja;
  public string url_cn;
  public string ok;
  
  /// <summary>
  /// Copies vk, url and the per-language fields from the entry. ok is not read here, so
  /// GetCollectionItemPicture sets it after this call.
  /// </summary>
  public void ReadFromJson(JSON json) {
    vk = json.ToString("vk");
    url = json.ToString("url");
    url_en = json.ToString("url_en");
    url_cn = json.ToString("url_cn");
    url_ja = json.ToString("url_ja");
  }
  
  /// <summary>
  /// English gets url_en; every other language, Russian included, falls back to url.
  /// </summary>
  public string GetLocalizedFacebookPicture() {
    if (LangManager.CurrentLanguage == LangType.EN) {
      return url_en;
    }
    return url;
  }
  
  public override string ToString() {
    return "vk: " + vk + ",\n url: " + url + ",\n en: " + url_en + ",\n cn: " + url_cn + ",\n ja: " + url_ja + ",\n ok: " + ok;
  }
}

public class PostWallPictures {
	private const string LEVEL_COMPLETE_PATTERN = "https://cdn.example/storage/social{0}LevUp{1}.jpg";
	private const string CHAMPION_PATTERN = "https://cdn.example/storage/social{0}Camp.jpg";
	private const string COINS_PRIZE_PATTERN = "https://cdn.example/storage/social{0}BagOpen.jpg";
	
	private const string LEVEL_COMPLETE_VK = "photo-67925140_325632941";
	private const string CHAMPION_VK = "photo-67925140_325632945";
	private const string COINS_PRIZE_VK = "photo-67925140_325632954";
	
	private const string PATH = "item_post_images";
	private const string COLLECTION_PATTERN_OK = "https://cdn.example/storage/social/media/{0}.jpg";
	
	private const string CRISTMAS_SALE_VK = "photo-67925140_394878554";
  private const string CRISTMAS_SALE_PATTERN = "http://static.example/storage/social/christmasSale_{0}.png";
	
	private const string VALENTINE_SALE_VK = "photo-67925140_401344023";
	private const string VALENTINE_SALE_PATTERN = "http://static.example/storage/social/valentinesDay_{0}.jpg";
	
	private const string SPRINGCOME_SALE_VK = "photo-67925140_404970139";
	private const string SPRINGCOME_SALE_PATTERN = "http://static.example/storage/social/womensDay_{0}.png";
	
	//FOR FACEBOOK! New Random Picture Every Post!!!!
	private const string FOOLSDAY_SALE_PATTERN_FB_1 = "http://static.example/storage/social/daft_days_fb_worm.png";
	private const string FOOLSDAY_SALE_PATTERN_FB_2 = "http://static.example/storage/social/daft_days_fb_wallet.png";
	private const string FOOLSDAY_SALE_PATTERN_FB_3 = "http://static.example/storage/social/daft_days_fb_dig.png";
	
	//FOR ODNOKLASSNIKI! New Random Picture Every Post!!!!
	private const string FOOLSDAY_SALE_PATTERN_OK_1 = "http://static.example/storage/social/daft_days_ok_strong.png";
	private const string FOOLSDAY_SALE_PATTERN_OK_2 = "http://static.example/storage/social/daft_days_ok_soul.png";
	private const string FOOLSDAY_SALE_PATTERN_OK_3 = "http://static.example/storage/social/daft_days_ok_potato.png";
	
	private const string FOOLSDAY_SALE_PATTERN_VK_1 = "photo-67925140_407928895";
	private const string FOOLSDAY_SALE_PATTERN_VK_2 = "photo-67925140_407928896";
	private const string FOOLSDAY_SALE_PATTERN_VK_3 = "photo-67925140_407928898";
	
	private const string PLANTTREE_SALE_PATTERN = "http://static.example/storage/social/plantTrees_{0}";
	private const string PLANTTREE_SALE_VK = "photo-67925140_412585123";
	
	public PostWallPictures() {}
	
	/// <summary>
	/// season is a zero-based index into the images array of the item_post_images resource: season
	/// 0 reads the first entry. When season is negative or past the last entry, an error is logged
	/// and a PostPictureData with all fields null is returned instead of null.
	/// </summary>
	public static PostPictureData GetCollectionItemPicture(int season) {
		PostPictureData data = null;
		
		var res = UnityEngine.Resources.Load(PATH, typeof(UnityEngine.TextAsset));
		var text = (res as UnityEngine.TextAsset).text;
		
		var json = new JSON(text);
		
		var seasonsJson = json.ToArray<JSON>("images");
		
		for (var i = 0; i < seasonsJson.Length; i++) {
			if (i == season) {
				data = new PostPictureData();
				data.ReadFromJson(seasonsJson[i]);
				// The ok address is numbered from one, so season 2 yields media/3.jpg.
				data.ok = string.Format(COLLECTION_PATTERN_OK, season + 1);
				break;
			}
		}
		
		if (data != null) {
			return data;
		}
		UnityEngine.Debug.LogError("cannot find picture for season: " + season);
		return new PostPictureData();
	}
	
	/// <summary>
	/// The language picks both the folder and the postfix: Russian yields social/LevUp_old.jpg, and
	/// any other language social/en/LevUp.jpg.
	/// </summary>
	public static string GetLevelCompleteCommonPicture(SocialNetworkType type) {
		if (type == SocialNetworkType.VK) {
			return LEVEL_COMPLETE_VK;
		}
		string lang = "/en/", postfix = string.Empty;
		if (LangManager.CurrentLanguage == LangType.RU) {
			lang = "/";
			postfix = "_old";
		}
		return string.Format(LEVEL_COMPLETE_PATTERN, lang, postfix);
	}
	
	/// <summary>
	/// Same folder rule as the level picture without a postfix: Russian gives social/Camp.jpg,
	/// others social/en/Camp.jpg.
	/// </summary>
	public static string GetChampionPicture(SocialNetworkType type) {
		if (type == SocialNetworkType.VK) {
			return CHAMPION_VK;
		}
		string lang = "/en/";
		if (LangManager.CurrentLanguage == LangType.RU) {
			lang = "/";
		}
		return string.Format(CHAMPION_PATTERN, lang);
	}
	
	public static string GetCoinsPrizePicture(SocialNetworkType type) {
		if (type == SocialNetworkType.VK) {
			return COINS_PRIZE_VK;
		}
		string lang = "/en/";
		if (LangManager.CurrentLanguage == LangType.RU) {
			lang = "/";
		}
		return string.Format(COINS_PRIZE_PATTERN, lang);
	}
	
	
	/// <summary>
	/// Only the language picks the variant, so a non-VK post in Russian uses the ok file and any
	/// other language the fb file. The postfix carries its own extension, giving plantTrees_ok.png
	/// or plantTrees_fb.jpg.
	/// </summary>
	public static string GetPlantTreeSalePicture(SocialNetworkType type) {
		if (type == SocialNetworkType.VK) {
			return PLANTTREE_SALE_VK;
		}
		string postfix = "fb.jpg";
		
		if (LangManager.CurrentLanguage == LangType.RU) {
			postfix = "ok.png";
		}
		return string.Format(PLANTTREE_SALE_PATTERN, postfix);
	}
	
	public static string GetSpringcomeSalePicture(SocialNetworkType type) {
		if (type == SocialNetworkType.VK) {
			return SPRINGCOME_SALE_VK;
		}
		// Russian yields womensDay_ok.png, other languages womensDay_fb.png.
		string postfix = "fb";
		
		if (LangManager.CurrentLanguage == LangType.RU) {
			postfix = "ok";
		}
		return string.Format(SPRINGCOME_SALE_PATTERN, postfix);
		
	}
	
	public static string GetFoolsDaySalePicture(SocialNetworkType type) {
		// Range with int bounds excludes the upper one, so rand is 0, 1 or 2 and the default
		// branches only close the switches. The single draw serves whichever network branch runs.
		int rand = UnityEngine.Random.Range(0, 3);
		
		if (type == SocialNetworkType.VK) {
			switch (rand) {
				case 0:
					return FOOLSDAY_SALE_PATTERN_VK_1;
				case 1:
					return FOOLSDAY_SALE_PATTERN_VK_2;
				case 2:
					return FOOLSDAY_SALE_PATTERN_VK_3;
				default:
					return FOOLSDAY_SALE_PATTERN_VK_1;
			}
		}
		// postfix only selects between the fb and ok picture sets here; no pattern is formatted.
		string postfix = "fb";
		
		if (LangManager.CurrentLanguage == LangType.RU) {
			postfix = "ok";
		}
		if (postfix == "fb") {
			switch (rand) {
				case 0:
					return FOOLSDAY_SALE_PATTERN_FB_1;
				case 1:
					return FOOLSDAY_SALE_PATTERN_FB_2;
				case 2:
					return FOOLSDAY_SALE_PATTERN_FB_3;
				default:
					return FOOLSDAY_SALE_PATTERN_FB_1;
			}
			
		}
		switch (rand) {
			case 0:
					return FOOLSDAY_SALE_PATTERN_OK_1;
				case 1:
					return FOOLSDAY_SALE_PATTERN_OK_2;
				case 2:
					return FOOLSDAY_SALE_PATTERN_OK_3;
				default:
					return FOOLSDAY_SALE_PATTERN_OK_1;
		}
	}
}
