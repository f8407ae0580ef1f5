// Stand-in for MiniJSON (MiniJSON.Json): parsing handed to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        // Dictionary<string,object>, List<object>, long, double, bool, string or null; null on bad input.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
            }
            catch (JsonException) { return null; }
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var v in e.EnumerateArray()) list.Add(ToObject(v));
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj)
        {
            return JsonSerializer.Serialize(ToPlain(obj));
        }

        // Dictionaries and lists of any element type become plain ones that System.Text.Json writes as JSON.
        static object ToPlain(object obj)
        {
            if (obj is IDictionary d)
            {
                var dict = new Dictionary<string, object>();
                foreach (DictionaryEntry kv in d) dict[kv.Key.ToString()] = ToPlain(kv.Value);
                return dict;
            }
            if (obj is IList l && !(obj is string))
            {
                var list = new List<object>();
                foreach (var v in l) list.Add(ToPlain(v));
                return list;
            }
            if (obj is char c) return c.ToString();
            // An enum is written as its number here; MiniJSON writes an enum as a string of its
            // name.
            if (obj is System.Enum) return System.Convert.ToInt64(obj);
            // Any other object goes to System.Text.Json, which writes its public properties as a
            // JSON object; MiniJSON writes such a value's ToString() as a string.
            return obj;
        }
    }
}
