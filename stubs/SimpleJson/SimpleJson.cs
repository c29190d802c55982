// Stands in for the SimpleJson library: JsonObject, JsonArray and SimpleJson on System.Text.Json.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJson
{
    /// <summary>
    /// Parses JSON with System.Text.Json into JsonObject, JsonArray, string, long, double, bool or
    /// null and only casts that to T, so a T it can't cast to throws, where SimpleJson would build
    /// the object.
    /// </summary>
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString()
        {
            return SimpleJson.SerializeObject(this);
        }
    }

    public class JsonArray : List<object>
    {
    }

    public static class SimpleJson
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static T DeserializeObject<T>(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return (T)Read(doc.RootElement);
            }
        }

        // Values are written by their run-time type: dictionaries as objects, lists as arrays.
        public static string SerializeObject(object value)
        {
            return JsonSerializer.Serialize(value, options);
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject obj = new JsonObject();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        obj[p.Name] = Read(p.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    JsonArray array = new JsonArray();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        array.Add(Read(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
