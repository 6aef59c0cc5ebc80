/*
 * Reads the older version's save through the JsonObject reader into plain objects that the merge
 * code consumes. RootObject builds one OldPlayer, which reads scalars and boosters directly, nests
 * season and level dictionaries itself, and hands unlocked levels and opened bags to their own
 * readers.
 */
using System;
using System.Collections.Generic;

namespace OldDataModel
{
    /// <summary>
    /// The save of the game's older version (see OldDataPath): {"player": {"coins", "lives",
    /// "lives_last_use" (Unix seconds, 0 = none), "ppid", "quest_complete", "language" ("ru", "en",
    /// ...), "boosters": {"pitchfork", "plow", "tornado"}, "levels_complete": {season: {level:
    /// {"score", "stars"}}}, "unlocked_levels" (UnlockedLevelsData), "opened_bags" (OpenedBagsData)}}.
    /// Seasons and levels are keyed by their index from 0; a missing part is read as empty.
    /// </summary>
    public class RootObject
    {
        public OldPlayer player;

        public void ReadFromJson(JsonObject.JSON json)
        {
            // Always replaces player with a fresh object, so reading twice keeps no old values.
            player = new OldPlayer();
            player.ReadFromJson(json.ToJSON("player"));
        }

        public static DateTime ConvertFromUnixTimestamp(double timestamp)
        {
            // Seconds since the Unix epoch become a UTC DateTime; 0 gives the epoch itself.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timestamp);
        }
    }

    public class OldPlayer
    {
        public int coins;
        public int lives;
        public int lives_last_use;
        public string ppid;
        public bool quest_complete;
        public string language;
        /// <summary>
        /// Initialized here so a player whose JSON lacks these parts still has empty objects to
        /// merge.
        /// </summary>
        public OldBoosters boosters = new OldBoosters();
        public Dictionary<int, OldSeasonLevels> levels_complete = new Dictionary<int, OldSeasonLevels>();
        public UnlockedLevelsData unlocked_levels = new UnlockedLevelsData();
        public OpenedBagsData opened_bags = new OpenedBagsData();

        public void ReadFromJson(JsonObject.JSON json)
        {
            coins = json.ToInt("coins");
            lives = json.ToInt("lives");
            lives_last_use = json.ToInt("lives_last_use");
            ppid = json.ToString("ppid");
            quest_complete = json.ToBoolean("quest_complete");
            language = json.ToString("language");
            JsonObject.JSON boostersJson = json.ToJSON("boosters");
            boosters.pitchfork = boostersJson.ToInt("pitchfork");
            boosters.plow = boostersJson.ToInt("plow");
            boosters.tornado = boostersJson.ToInt("tornado");
            JsonObject.JSON seasonsJson = json.ToJSON("levels_complete");
            foreach (KeyValuePair<string, object> season in seasonsJson.fields)
            {
                int seasonIndex;
                // A key that is not an integer is skipped along with everything under it.
                if (int.TryParse(season.Key, out seasonIndex))
                {
                    OldSeasonLevels levels = new OldSeasonLevels();
                    JsonObject.JSON levelsJson = seasonsJson.ToJSON(season.Key);
                    foreach (KeyValuePair<string, object> level in levelsJson.fields)
                    {
                        int levelIndex;
                        if (int.TryParse(level.Key, out levelIndex))
                        {
                            JsonObject.JSON levelJson = levelsJson.ToJSON(level.Key);
                            // A level's score and stars are read from that level's object; a
                            // missing value reads as whatever ToInt returns for it.
                            levels.levels[levelIndex] = new OldLevel { score = levelJson.ToInt("score"), stars = levelJson.ToInt("stars") };
                        }
                    }
                    // Adds a season even when all its level keys were skipped, leaving an empty
                    // levels dictionary.
                    levels_complete[seasonIndex] = levels;
                }
            }
            unlocked_levels.ReadFromJson(json.ToJSON("unlocked_levels"));
            opened_bags.ReadFromJson(json.ToJSON("opened_bags"));
        }
    }

    public class OldBoosters
    {
        public int pitchfork;
        public int plow;
        public int tornado;
    }

    public class OldSeasonLevels
    {
        public Dictionary<int, OldLevel> levels = new Dictionary<int, OldLevel>();
    }

    public class OldLevel
    {
        public int score;
        public int stars;
    }
}
