// Stand-in for the JsonObject.JSON library: an object's fields in a dictionary, parsed and written by Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonObject
{
    [JsonConverter(typeof(JSONConverter))]
    public class JSON
    {
        public Dictionary<string, object> fields = new Dictionary<string, object>();

        public JSON() { }

        public JSON(string text)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                fields = ((JSON)FromToken(JToken.ReadFrom(reader))).fields;
        }

        public string serialized
        {
            get { return JsonConvert.SerializeObject(fields); }
        }

        public string ToString(string key)
        {
            return Convert.ToString(Get(key), CultureInfo.InvariantCulture);
        }

        public int ToInt(string key)
        {
            return Convert.ToInt32(Get(key), CultureInfo.InvariantCulture);
        }

        public float ToFloat(string key)
        {
            return Convert.ToSingle(Get(key), CultureInfo.InvariantCulture);
        }

        public bool ToBoolean(string key)
        {
            return Convert.ToBoolean(Get(key), CultureInfo.InvariantCulture);
        }

        public JSON ToJSON(string key)
        {
            return Get(key) as JSON ?? new JSON();
        }

        public T[] ToArray<T>(string key)
        {
            IEnumerable values = Get(key) as IEnumerable;
            if (values == null || values is string)
                return new T[0];
            return values.Cast<object>().Select(v => v is T item ? item : (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture)).ToArray();
        }

        private object Get(string key)
        {
            object value;
            fields.TryGetValue(key, out value);
            return value;
        }

        private static object FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    JSON json = new JSON();
                    foreach (KeyValuePair<string, JToken> field in (JObject)token)
                        json.fields[field.Key] = FromToken(field.Value);
                    return json;
                case JTokenType.Array:
                    return token.Select(FromToken).ToArray();
                default:
                    return ((JValue)token).Value;
            }
        }

        private class JSONConverter : JsonConverter
        {
            public override bool CanRead { get { return false; } }

            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(JSON);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                serializer.Serialize(writer, ((JSON)value).fields);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
