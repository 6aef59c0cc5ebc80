/*
 * Stores each saved object in Unity PlayerPrefs as a single string under its own key. Apart from
 * the offer wall cache, writers serialize the object to JSON and scramble it through Encrypt
 * before saving. Readers start from a new default object and load into it only if the key exists,
 * so a first run returns defaults. The read and write for a key must agree on encoding, because
 * Decrypt on unscrambled JSON fails at the Base64 step.
 */
using System;
using System.Text;

using JsonObject;

using UnityEngine;

using ViralDataModel;

public static class PlayerPrefsSaver
{
	private const string USER_DATA_KEY = "UserData";
	private const string SOCIAL_DATA_KEY = "SocialData";
	private const string USER_OPTIONS_KEY = "OptionsData";
	private const string VIRAL_DATA_KEY = "ViralData";
	private const string SOCIAL_CONTAINER_KEY = "SocialContainer";
    private const string OFFER_WALL_CACHE_DATA = "offer_wall_cache";
    private const string AD_DATA = "AdData"; // Quantity of ad Sessions

    /// <summary>
    /// EncryptOrDecrypt XORs this into every character code; changing it leaves strings already
    /// stored under the scrambled keys unreadable as JSON.
    /// </summary>
    private const int SECRET_KEY = 18;

    public static bool IsHaveUserData()
    {
        return PlayerPrefs.HasKey(USER_DATA_KEY);
    }

    public static void WriteOfferWallCacheData(OfferWallCacheData data)
    {
        var serializedJson = data.ToJsonObject().serialized;
        PlayerPrefs.SetString(OFFER_WALL_CACHE_DATA, serializedJson);
        // Save flushes to disk at once rather than waiting for the application to quit.
        PlayerPrefs.Save();
    }

    public static OfferWallCacheData ReadOfferWallCacheData()
    {
        OfferWallCacheData data = new OfferWallCacheData();

        // The offer wall cache is stored as plain JSON, so it is read without Decrypt.
        if (PlayerPrefs.HasKey(OFFER_WALL_CACHE_DATA))
        {
            data.ReadFromJson(new JSON(PlayerPrefs.GetString(OFFER_WALL_CACHE_DATA)));
        }

        return data;
    }

    public static void WriteUserData ( UserData data  )
    {
        var serializedJson = data.ToJsonString();
        PlayerPrefs.SetString(USER_DATA_KEY, Encrypt(serializedJson));
        PlayerPrefs.Save();
    }

	public static UserData ReadUserData()
	{
		UserData userData = new UserData();

		if(PlayerPrefs.HasKey(USER_DATA_KEY))
		{
			// UserData parses the decrypted text itself, while the social and options readers wrap
			// it in a JSON object first.
			userData.ReadFromJson(Decrypt(PlayerPrefs.GetString(USER_DATA_KEY)));
		}

		return userData;
	}

	public static void WriteSocialData(SocialData data)
	{
		var serializedJson = data.ToJsonString();
		PlayerPrefs.SetString(SOCIAL_DATA_KEY, Encrypt(serializedJson));
		PlayerPrefs.Save();
	}

	public static SocialData ReadSocialData()
	{
		SocialData data = new SocialData();

		if(PlayerPrefs.HasKey(SOCIAL_DATA_KEY))
		{
			var decrypted = Decrypt(PlayerPrefs.GetString(SOCIAL_DATA_KEY));
			var dataJson = new JSON(decrypted);
			data.ReadFromJson(dataJson);
		}

		return data;
	}

	public static UserOptions ReadUserOptions()
	{
		UserOptions userOptions = new UserOptions();
		
		if(PlayerPrefs.HasKey(USER_OPTIONS_KEY))
		{
			var decrypted = Decrypt(PlayerPrefs.GetString(USER_OPTIONS_KEY));
			userOptions.ReadFromJson(new JSON(decrypted));
		}
		
		return userOptions;	
	}

	public static void WriteUserOptions(UserOptions options)
	{
		var serializedJson = options.ToJsonString();
		PlayerPrefs.SetString(USER_OPTIONS_KEY, Encrypt(serializedJson));
		PlayerPrefs.Save();
	}

	public static void WriteViralData(ViralData data)
	{
		var serializedJson = data.ToJsonString();
		PlayerPrefs.SetString(VIRAL_DATA_KEY, Encrypt(serializedJson));
		PlayerPrefs.Save();
	}

	public static ViralData ReadViralData()
	{
        ViralData viralData = new ViralData();
        
		if(PlayerPrefs.HasKey(VIRAL_DATA_KEY))
        {
			var encrypted = PlayerPrefs.GetString(VIRAL_DATA_KEY);
			var decrypted = Decrypt(encrypted);
			viralData.ReadFromJson(decrypted);
        }

        return viralData;
	
	}

	public static void WriteSocialDataContainer(SocialDataContainer data)
	{
		var serializedJson = data.ToJsonString();
		PlayerPrefs.SetString(SOCIAL_CONTAINER_KEY, Encrypt(serializedJson));
		PlayerPrefs.Save();
	}
	
	public static SocialDataContainer ReadSocialDataContainer()
	{
		SocialDataContainer socialDataContainer = new SocialDataContainer();
		
		if(PlayerPrefs.HasKey(SOCIAL_CONTAINER_KEY))
		{
			var encrypted = PlayerPrefs.GetString(SOCIAL_CONTAINER_KEY);
			var decrypted = Decrypt(encrypted);
			socialDataContainer.ReadFromJson(decrypted);
		}
		
		return socialDataContainer;
	
	}

	/// <summary>
	/// Only deletes the key; nothing is flushed here, and a later ReadSocialDataContainer returns a
	/// new default container.
	/// </summary>
	public static void ClearSocialDataContainer()
	{
		PlayerPrefs.DeleteKey(SOCIAL_CONTAINER_KEY);
	}
	
	#region Ad Data

	public static void WriteAdData(int adSessions)
	{
		PlayerPrefs.SetInt ( AD_DATA, adSessions );
		
	}

	public static int ReadAdData()
	{
		if (PlayerPrefs.HasKey(AD_DATA))
		{
			return PlayerPrefs.GetInt(AD_DATA);
		}

		return 0;
	}
	
	#endregion

	/// <summary>
	/// Scrambles the text, then Base64-encodes its UTF-8 bytes, because the XOR output can hold
	/// control characters; Decrypt undoes the same steps in reverse order.
	/// </summary>
	private static string Encrypt(string input)
	{
		string result = EncryptOrDecrypt(input, SECRET_KEY);
		string retval = Convert.ToBase64String(UTF8Encoding.UTF8.GetBytes(result));
		
		return retval;
	}
	
	private static string Decrypt(string input)
	{
		string result = UTF8Encoding.UTF8.GetString(Convert.FromBase64String(input));
		string retval = EncryptOrDecrypt(result, SECRET_KEY);
		
		return retval;
	}

	/// <summary>
	/// XOR is its own inverse, so one routine serves both directions: with key 18, character code
	/// 65 becomes 83, and 83 becomes 65 again.
	/// </summary>
	private static string EncryptOrDecrypt(string text, int key)
	{
		var str = new StringBuilder();
		
		for (int i = 0; i < text.Length; i++)
		{
			var value = Convert.ToInt32(text[i]);
			value ^= key;
			str.Append(char.ConvertFromUtf32(value));
		}
		
		return str.ToString();
	}
}
