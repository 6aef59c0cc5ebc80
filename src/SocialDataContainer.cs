/// <summary>
/// The social SDK's saved state, kept as the JSON it was read from and written back unchanged.
/// </summary>
public class SocialDataContainer
{
    private JsonObject.JSON _json = new JsonObject.JSON();

    public void ReadFromJson(string json)
    {
        _json = new JsonObject.JSON(json);
    }

    public string ToJsonString()
    {
        return _json.serialized;
    }
}
