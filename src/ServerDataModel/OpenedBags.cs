namespace ServerDataModel
{
    /// <summary>
    /// One season's four bag flags, as the game server keeps them: {"0": bool, ..., "3": bool}.
    /// </summary>
    public class OpenedBags
    {
        public bool[] Opened = new bool[4];

        public bool IsEmpty()
        {
            foreach (bool opened in Opened)
            {
                if (opened)
                {
                    return false;
                }
            }
            return true;
        }

        public JsonObject.JSON ToJsonObject()
        {
            JsonObject.JSON json = new JsonObject.JSON();
            for (int i = 0; i < Opened.Length; i++)
            {
                json.fields.Add(i.ToString(), Opened[i]);
            }
            return json;
        }
    }
}
