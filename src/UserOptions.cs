/*
 * Holds the player's language, sound and music settings and converts them to and from JSON under
 * three keys.
 */
using UnityEngine;
public class UserOptions
{
	private const string LANGUAGE_KEY = "Language";
	private const string SOUND_KEY = "Sound";
	private const string MUSIC_KEY = "Music";
	public LangType Language;

	public bool Sound;

	public bool Music;

	/// <summary>
	/// Defaults: sound and music on, with the language chosen from the system language.
	/// </summary>
	public UserOptions()
	{
		this.Sound = true;
		this.Music = true;
		this.Language = LangManager.ChooseDefaultLanguage(Application.systemLanguage);
	}

	public void ReadFromJson(JsonObject.JSON jsonObject)
	{
		// Language is read as the integer enum value that ToJsonString writes, so a save and
		// reload keeps all three fields.
		this.Language = (LangType)jsonObject.ToInt(LANGUAGE_KEY);
		this.Sound = jsonObject.ToBoolean(SOUND_KEY);
		this.Music = jsonObject.ToBoolean(MUSIC_KEY);
	}

	public string ToJsonString()
	{
		JsonObject.JSON json = new JsonObject.JSON();
		json.fields.Add(LANGUAGE_KEY, (int)this.Language);
		json.fields.Add(SOUND_KEY, this.Sound);
		json.fields.Add(MUSIC_KEY, this.Music);
		return json.serialized;
	}
}
