// Stand-in for System.Json's JsonObject and JsonArray (see JsonValue.cs): a missing key throws
// KeyNotFoundException and an index past the end ArgumentOutOfRangeException.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace System.Json
{
    public class JsonObject : JsonValue
    {
        /// <summary>
        /// With nothing ever removed, the keys stay in the order they were added in, which is the
        /// order they are written in.
        /// </summary>
        readonly Dictionary<string, JsonValue> members = new Dictionary<string, JsonValue>();

        public override int Count
        {
            get { return members.Count; }
        }

        public override bool ContainsKey(string key)
        {
            return members.ContainsKey(key);
        }

        public override JsonValue this[string key]
        {
            get { return members[key]; }
            set { members[key] = value; }
        }

        internal override void writeTo(JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, JsonValue> member in members)
            {
                writer.WritePropertyName(member.Key);
                write(writer, member.Value);
            }
            writer.WriteEndObject();
        }
    }

    public class JsonArray : JsonValue
    {
        readonly List<JsonValue> items = new List<JsonValue>();

        public override int Count
        {
            get { return items.Count; }
        }

        public override JsonValue this[int index]
        {
            get { return items[index]; }
        }

        internal void add(JsonValue item)
        {
            items.Add(item);
        }

        internal override void writeTo(JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (JsonValue item in items)
            {
                write(writer, item);
            }
            writer.WriteEndArray();
        }
    }
}
