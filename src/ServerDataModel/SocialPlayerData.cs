/*
 * Turns the server's sync reply text into nested arrays: ReadFromJson walks from "data" down to
 * "player" and hands each part it finds to ReadIndexed, which maps an object keyed by index to an
 * array; each season's levels go through a nested ReadIndexed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServerDataModel
{
    /// <summary>
    /// The game server's reply to a sync: {"data": {"player": {"levels_complete", "opened_bags",
    /// "unlocked_levels"}}}, each an object keyed by index in the layout AuthenticationMessageParams
    /// writes. A missing part stays null; an index with no entry is null (false in unlocked_levels).
    /// </summary>
    public class SocialPlayerData
    {
        /// <summary>
        /// Stays null when the reply has no "data"; SocketWorker then drops the whole reply.
        /// </summary>
        public PlayerContainer data;

        public void ReadFromJson(string text)
        {
            JsonObject.JSON json = new JsonObject.JSON(text);
            if (!json.fields.ContainsKey("data"))
            {
                return;
            }
            // Created before the "player" check, so a reply with "data" but no "player" leaves
            // data set with a null player.
            data = new PlayerContainer();
            json = json.ToJSON("data");
            if (!json.fields.ContainsKey("player"))
            {
                return;
            }
            data.player = new Player();
            json = json.ToJSON("player");
            if (json.fields.ContainsKey("levels_complete"))
            {
                // Two levels of indexing: season objects first, then the level objects inside each
                // season, whose score and stars are read with ToInt.
                data.player.levels_complete = ReadIndexed(json.ToJSON("levels_complete"), season => new LevelsComplete
                {
                    levels = ReadIndexed(season, level => new Level { score = level.ToInt("score"), stars = level.ToInt("stars") })
                });
            }
            if (json.fields.ContainsKey("opened_bags"))
            {
                data.player.opened_bags = ReadIndexed(json.ToJSON("opened_bags"), bag =>
                {
                    OpenedBags bags = new OpenedBags();
                    for (int i = 0; i < bags.Opened.Length; i++)
                    {
                        // Reads keys "0" to "3", one for each slot of the four-flag array.
                        bags.Opened[i] = bag.ToBoolean(i.ToString());
                    }
                    return bags;
                });
            }
            if (json.fields.ContainsKey("unlocked_levels"))
            {
                // Each season's object contributes only its "19" entry, read as a boolean.
                data.player.unlocked_levels = ReadIndexed(json.ToJSON("unlocked_levels"), season => season.ToBoolean("19"));
            }
        }

        /// <summary>
        /// An object keyed by index to an array as long as the highest index + 1.
        /// </summary>
        private static T[] ReadIndexed<T>(JsonObject.JSON json, Func<JsonObject.JSON, T> read)
        {
            Dictionary<int, string> keys = new Dictionary<int, string>();
            foreach (KeyValuePair<string, object> pair in json.fields)
            {
                int index;
                // Non-numeric and negative keys are skipped; keys such as "2" and "02" both parse
                // to 2, and whichever comes later in the loop wins.
                if (int.TryParse(pair.Key, out index) && index >= 0)
                {
                    keys[index] = pair.Key;
                }
            }
            // Max needs at least one key, hence the empty case; for example, keys 0 and 3 give
            // length 4, with slots 1 and 2 left null or false.
            T[] result = new T[keys.Count == 0 ? 0 : keys.Keys.Max() + 1];
            foreach (KeyValuePair<int, string> key in keys)
            {
                result[key.Key] = read(json.ToJSON(key.Value));
            }
            return result;
        }
    }

    public class PlayerContainer
    {
        public Player player;
    }

    public class Player
    {
        public LevelsComplete[] levels_complete;
        public OpenedBags[] opened_bags;
        public bool[] unlocked_levels;
    }
}
