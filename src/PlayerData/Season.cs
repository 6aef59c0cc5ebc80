/*
 * Holds one season of player progress and converts it to and from a JSON object under the three
 * key constants. The constructor fills every level slot, so ReadFromJson loads into existing Level
 * objects and levels absent from the JSON keep their defaults.
 */
using UnityEngine;
using JsonObject;

namespace PlayerData
{
	public class Season
	{
		private const string LEVELS_KEY = "levels";
		private const string OPENED_BAGS_KEY = "opened_bags";
		private const string OPENED_KEY = "is_opened";

		public Level[] Levels;
		public bool[] OpenedBags;
		public bool IsOpened;

		public Season()
		{
			Levels = new Level[Constants.MAX_LEVEL_IN_SEASON];
			OpenedBags = new bool[Constants.MAX_BAGS_COUNT];
			for (int i = 0; i < Levels.Length; i++)
			{
				Levels[i] = new Level();
			}
		}

		public void ReadFromJson(JSON inputJson)
		{
			var jsonLevels = inputJson.ToArray<JSON>(LEVELS_KEY);
			// Replaces the array outright, so its length follows the stored data rather than
			// MAX_BAGS_COUNT.
			OpenedBags = inputJson.ToArray<bool>(OPENED_BAGS_KEY);
			for (int i = 0; i < jsonLevels.Length; i++)
			{
				Levels[i].ReadFromJsonObject(jsonLevels[i]);
			}

			IsOpened = inputJson.ToBoolean(OPENED_KEY);
		}

		public JSON ToJsonObject()
		{
			JSON json = new JSON();

			var jsonLevels = new JSON[Levels.Length];

			for (int i = 0; i < Levels.Length; i++)
			{
				jsonLevels[i] = Levels[i].ToJsonObject();
			}

			json.fields.Add(OPENED_KEY, IsOpened);
			json.fields.Add(LEVELS_KEY, jsonLevels);
			json.fields.Add(OPENED_BAGS_KEY, OpenedBags);

			return json;
		}
	}
}
