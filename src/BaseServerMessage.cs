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
        JsonObject.JSON JSONData = new JsonObject.JSON();
		// Literal keys must match METHOD_KEY and REQUEST_ID_KEY; no params entry is added here.
		JSONData.fields.Add("method", method);
		JSONData.fields.Add("requestId", requestId);
		return JSONData;
	}
}
