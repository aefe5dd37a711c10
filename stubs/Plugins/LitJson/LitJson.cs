// Stand-in for the LitJson library, written for this project from the scripts' calls: JsonData over the
// framework's System.Text.Json nodes.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace LitJson
{
    // A JSON value; a new JsonData becomes an object when a key is set into it.
    public class JsonData
    {
        JsonNode mNode;

        public JsonData() { }

        internal JsonData(JsonNode node) { mNode = node; }

        JsonObject Obj { get { return (JsonObject)(mNode ?? (mNode = new JsonObject())); } }

        public int Count { get { return mNode is JsonArray ? ((JsonArray)mNode).Count : mNode is JsonObject ? ((JsonObject)mNode).Count : 0; } }

        public JsonData this[string key]
        {
            get
            {
                if (!Obj.ContainsKey(key))
                    throw new KeyNotFoundException(key);
                return new JsonData(Obj[key]);
            }
            set { Obj[key] = value == null ? null : value.mNode?.DeepClone(); }
        }

        public JsonData this[int index] { get { return new JsonData(((JsonArray)mNode)[index]); } }

        public bool ContainsKey(string key) { return mNode is JsonObject && ((JsonObject)mNode).ContainsKey(key); }

        public static explicit operator string(JsonData d) { return d == null || d.mNode == null ? null : d.mNode.GetValue<string>(); }

        // A string or number gives its plain text; an object or array its JSON text.
        public override string ToString()
        {
            string s;
            return mNode is JsonValue && ((JsonValue)mNode).TryGetValue(out s) ? s : mNode?.ToJsonString() ?? "";
        }
    }

    public static class JsonMapper
    {
        public static JsonData ToObject(string json) { return new JsonData(JsonNode.Parse(json)); }
    }
}
