/// <summary>
/// Holds a server message's method name and request id, and copies both into a new JSON object
/// under the keys "method" and "requestId".
/// </summary>
public class BaseServerMessage
{
	protected const string METHOD_KEY = "method";

	protected const string PARAMS_KEY = "params";

	protected const string REQUEST_ID_KEY = "requestId";

	public string method;

	public int requestId;

	public BaseServerMessage()
	{
	}

	protected JsonObject.JSON ToJsonObject()
	{
        JsonObject.JSON json = new JsonObject.JSON();
		json.fields.Add("method", method);
		json.fields.Add("requestId", requestId);
		return json;
	}
}
