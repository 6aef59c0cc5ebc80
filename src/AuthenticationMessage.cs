/*
 * Builds the "authentication/start" request as JSON. AuthenticationMessage gets the method name
 * and request id through its base class's ToJsonObject, then nests the output of
 * AuthenticationMessageParams.ToJsonObject under PARAMS_KEY. The params class copies its scalar
 * fields one-to-one into JSON fields. Its season, unlocked-level and opened-bag arrays become
 * index-keyed objects that keep only non-null, true or non-empty entries.
 */
using UnityEngine;


public class AuthenticationMessage : BaseServerMessage
{		
		public AuthenticationMessageParams @params;

		public AuthenticationMessage ()
		{
				method = "authentication/start";
				requestId = 0;

				this.@params = new AuthenticationMessageParams ();
		}

		/// <summary>
		/// Adds the params under PARAMS_KEY to the object returned by the base class's
		/// ToJsonObject, then returns that object's serialized text.
		/// </summary>
		public string ToJsonString ()
		{
				JsonObject.JSON json = this.ToJsonObject ();

				json.fields.Add (PARAMS_KEY, @params.ToJsonObject ());
				return json.serialized;
		}
}

public class AuthenticationMessageParams
{
		private const string AGE_KEY = "age";
		private const string APP_VERSION_KEY = "app_version";
		private const string AUTH_KEY_KEY = "auth_key";
		private const string AUTH_PARAMS_KEY = "auth_params";
		private const string FIRST_NAME_KEY = "first_name";
		private const string FRIENDS_KEY = "friends";
		private const string LAST_NAME_KEY = "last_name";
		private const string PPID_KEY = "ppid";
		private const string PLATFORM_KEY = "mobile_platform";
		private const string SESSION_KEY = "session";
		private const string SESSION_REFFERER_KEY = "session_refferer";
		private const string SEX_KEY = "sex";
		private const string TYPE_KEY = "type";
		private const string LEVELS_COMPLETE_KEY = "levels_complete";
		private const string TUTORIALS_COMPLETE_KEY = "tutorials_complete";
		private const string UNLOCKED_LEVELS_KEY = "unlocked_levels";
		private const string OPENED_BAGS_KEY = "opened_bags";

		public int age;
		public int app_version;
		public string auth_key;
		public string auth_params;
		public string first_name;
		public string[] friends;
		public string last_name;
		public string ppid;
		public object session;
		public object session_refferer;
		public string mobile_platform;

		public int sex;
		public string type;



		/// <summary>
		/// Starting each array empty lets ToJsonObject read their Length even when a caller never
		/// assigns them.
		/// </summary>
		public AuthenticationMessageParams ()
		{
				friends = new string[0];
				seasons = new ServerDataModel.LevelsComplete[0];
				tutorials_complete = new bool[0];
				unlocked_levels = new bool[0];
				opened_bags = new ServerDataModel.OpenedBags[0];

		}

		/// <summary>
		/// Written under the "levels_complete" key, not under a key named after this field.
		/// </summary>
		public ServerDataModel.LevelsComplete[] seasons;
		public bool[] tutorials_complete;
		public bool[] unlocked_levels;
		public ServerDataModel.OpenedBags [] opened_bags;

		public JsonObject.JSON ToJsonObject ()
		{
				JsonObject.JSON json = new JsonObject.JSON ();

				json.fields.Add (AGE_KEY, this.age);
				json.fields.Add (APP_VERSION_KEY, this.app_version);
				json.fields.Add (AUTH_KEY_KEY, this.auth_key);
				json.fields.Add (AUTH_PARAMS_KEY, this.auth_params);
				json.fields.Add (FIRST_NAME_KEY, this.first_name);
				json.fields.Add (FRIENDS_KEY, this.friends);
				json.fields.Add (LAST_NAME_KEY, this.last_name);
				json.fields.Add (PPID_KEY, this.ppid);
				json.fields.Add (PLATFORM_KEY, mobile_platform);
				json.fields.Add (SESSION_KEY, session);
				json.fields.Add (SESSION_REFFERER_KEY, session_refferer);
				
				json.fields.Add (SEX_KEY, this.sex);
				json.fields.Add (TYPE_KEY, this.type);
				json.fields.Add (TUTORIALS_COMPLETE_KEY, this.tutorials_complete);


				// Null seasons are skipped but the rest keep their array index as key, so [s0,
				// null, s2] gives keys "0" and "2".
				JsonObject.JSON seasonsJson = new JsonObject.JSON ();
				for (int a = 0; a < seasons.Length; a++)
			{
						if (seasons [a] != null) {
								seasonsJson.fields.Add (a.ToString (), seasons [a].ToJsonObject ());
						}
			}

				json.fields.Add (LEVELS_COMPLETE_KEY, seasonsJson);

			// Only true entries are written; each becomes an object under its index string holding
			// a single fixed key "19" set to true, e.g. [false, true] yields {"1": {"19": true}}.
			JsonObject.JSON unlockedLevels = new JsonObject.JSON ();
				for (int a = 0; a < unlocked_levels.Length;a++)
				{
				if(unlocked_levels[a])
						{
								JsonObject.JSON innerLevelValues = new JsonObject.JSON();
								innerLevelValues.fields.Add ("19",true);
								unlockedLevels.fields.Add (a.ToString (),innerLevelValues);
						}
				}
			json.fields.Add (UNLOCKED_LEVELS_KEY, unlockedLevels);

			JsonObject.JSON openedBags = new JsonObject.JSON ();

				// A bag is written under its index only when IsEmpty returns false, using the
				// bag's own ToJsonObject.
				for (int a=0; a<opened_bags.Length;a++)
				{
				if(!opened_bags[a].IsEmpty())
					{
					JsonObject.JSON bagData = opened_bags[a].ToJsonObject();
					openedBags.fields.Add(a.ToString(),bagData);
					}
				}
			
			json.fields.Add (OPENED_BAGS_KEY, openedBags);

				return json;
		}
}
