namespace ServerDataModel
{
    /// <summary>
    /// One season's levels as the game server keeps them: an object keyed by level index, each
    /// {"score", "stars"}. Null levels are left out.
    /// </summary>
    public class LevelsComplete
    {
        public Level[] levels = new Level[0];

        public JsonObject.JSON ToJsonObject()
        {
            JsonObject.JSON json = new JsonObject.JSON();
            for (int i = 0; i < levels.Length; i++)
            {
                if (levels[i] != null)
                {
                    JsonObject.JSON level = new JsonObject.JSON();
                    level.fields.Add("score", levels[i].score);
                    level.fields.Add("stars", levels[i].stars);
                    json.fields.Add(i.ToString(), level);
                }
            }
            return json;
        }
    }

    public class Level
    {
        public int score;
        public int stars;
    }
}
