// Stand-in for System.Json. Debian's Mono copy is only delay-signed, which .NET Framework does
// not load, and no registry here serves a signed one. It works for real, with only the members
// the player calls: Newtonsoft.Json reads and writes the text, and the values are kept here as a
// tree of JsonObject, JsonArray and JsonPrimitive, in which a JSON null is a null.
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Json
{
    public abstract class JsonValue
    {
        /// <summary>
        /// Dates stay strings, as in the text; anything but comments after the value throws.
        /// </summary>
        public static JsonValue Parse(string jsonString)
        {
            if (jsonString == null) throw new ArgumentNullException("jsonString");
            using (JsonTextReader reader = new JsonTextReader(new StringReader(jsonString)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                JToken token = JToken.ReadFrom(reader);
                while (reader.Read())
                {
                    // Trailing comments only; other text makes the reader throw.
                }
                return fromToken(token);
            }
        }

        static JsonValue fromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    JsonObject obj = new JsonObject();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        obj[property.Name] = fromToken(property.Value);
                    }
                    return obj;
                case JTokenType.Array:
                    JsonArray array = new JsonArray();
                    foreach (JToken item in (JArray)token)
                    {
                        array.add(fromToken(item));
                    }
                    return array;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return new JsonPrimitive(((JValue)token).Value);
            }
        }

        public virtual int Count
        {
            get { throw new InvalidOperationException("Count needs a JSON object or array."); }
        }

        public virtual bool ContainsKey(string key)
        {
            throw new InvalidOperationException("ContainsKey needs a JSON object.");
        }

        public virtual JsonValue this[string key]
        {
            get { throw new InvalidOperationException("A key needs a JSON object."); }
            set { throw new InvalidOperationException("A key needs a JSON object."); }
        }

        public virtual JsonValue this[int index]
        {
            get { throw new InvalidOperationException("An index needs a JSON array."); }
        }

        /// <summary>
        /// Compact JSON text; a string comes out quoted and escaped.
        /// </summary>
        public override string ToString()
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                write(writer, this);
            }
            return text.ToString();
        }

        internal static void write(JsonWriter writer, JsonValue value)
        {
            if (value == null)
            {
                writer.WriteNull();
            }
            else
            {
                value.writeTo(writer);
            }
        }

        internal abstract void writeTo(JsonWriter writer);

        /// <summary>
        /// A string as it is, a number or boolean as its JSON text, a null as null.
        /// </summary>
        public static implicit operator string(JsonValue value)
        {
            if (value == null) return null;
            object primitive = primitiveOf(value);
            if (primitive == null || primitive is string) return (string)primitive;
            return value.ToString();
        }

        // Numbers, booleans and strings convert as Convert converts them ("1" to 1, 1.5 to 2,
        // true to 1); a null has no value and throws.
        public static implicit operator int(JsonValue value)
        {
            return Convert.ToInt32(primitiveOf(notNull(value)), CultureInfo.InvariantCulture);
        }

        public static implicit operator double(JsonValue value)
        {
            return Convert.ToDouble(primitiveOf(notNull(value)), CultureInfo.InvariantCulture);
        }

        public static implicit operator bool(JsonValue value)
        {
            return Convert.ToBoolean(primitiveOf(notNull(value)), CultureInfo.InvariantCulture);
        }

        static JsonValue notNull(JsonValue value)
        {
            if (value == null) throw new ArgumentNullException("value");
            return value;
        }

        static object primitiveOf(JsonValue value)
        {
            JsonPrimitive primitive = value as JsonPrimitive;
            if (primitive == null) throw new InvalidCastException("A JSON object or array is not a single value.");
            return primitive.value;
        }
    }

    public class JsonPrimitive : JsonValue
    {
        /// <summary>
        /// A string, long, double, boolean or BigInteger, as Newtonsoft.Json reads them.
        /// </summary>
        internal readonly object value;

        public JsonPrimitive(string value)
        {
            this.value = value;
        }

        internal JsonPrimitive(object value)
        {
            this.value = value;
        }

        internal override void writeTo(JsonWriter writer)
        {
            writer.WriteValue(value);
        }
    }
}
