/*
 * Reads older save JSON into two maps keyed by season number: one holds a per-season unlocked flag
 * and the other a per-season array of opened bags. Each outer reader keeps only the fields whose
 * key parses as an integer, and hands that field's nested object to a per-season reader.
 */
using System.Collections.Generic;

namespace OldDataModel
{
    public class UnlockedLevelsData
    {
        public Dictionary<int, UnlockedSeasonData> seasons;

        public UnlockedLevelsData()
        {
        }

        public void ReadFromJson(JsonObject.JSON json)
        {
            // Each call starts a fresh map, so entries from an earlier read are dropped. Keys such
            // as "1" and "01" parse to the same index, and Dictionary.Add throws on the second.
            seasons = new Dictionary<int, UnlockedSeasonData>();

            foreach (KeyValuePair<string, object> pair in json.fields)
            {
                int seasonIndex = -1;
                if (int.TryParse(pair.Key, out seasonIndex))
                {
                    UnlockedSeasonData seasonData = new UnlockedSeasonData();
                    seasonData.ReadFromJson(json.ToJSON(pair.Key));
                    seasons.Add(seasonIndex, seasonData);
                }
            }
        }
    }

    public class UnlockedSeasonData
    {
        public bool unlocked;

        public UnlockedSeasonData()
        {
        }

        public void ReadFromJson(JsonObject.JSON json)
        {
            // Only this one field is read; anything else in the season object is ignored.
            unlocked = json.ToBoolean("19");
        }
    }

    public class OpenedBagsData
    {
        public Dictionary<int, OpenedBagsSeasonData> seasons;

        public OpenedBagsData()
        {
        }

        public void ReadFromJson(JsonObject.JSON json)
        {
            seasons = new Dictionary<int, OpenedBagsSeasonData>();

            foreach (KeyValuePair<string, object> pair in json.fields)
            {
                int seasonIndex = -1;
                if (int.TryParse(pair.Key, out seasonIndex))
                {
                    OpenedBagsSeasonData seasonData = new OpenedBagsSeasonData();
                    seasonData.ReadFromJson(json.ToJSON(pair.Key));
                    seasons.Add(seasonIndex, seasonData);
                }
            }
        }
    }

    public class OpenedBagsSeasonData
    {
        public bool[] opened;

        public OpenedBagsSeasonData()
        {
            opened = new bool[Constants.MAX_BAGS_COUNT];
        }

        public void ReadFromJson(JsonObject.JSON json)
        {
            // Bag slots are looked up by their index as a string key, "0", "1" and so on; fields
            // past MAX_BAGS_COUNT are not read.
            for (int i = 0; i < opened.Length; i++)
            {
                opened[i] = json.ToBoolean(i.ToString());
            }
        }
    }
}
