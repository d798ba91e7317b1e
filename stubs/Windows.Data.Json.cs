// Stand-in for the WinRT namespace Windows.Data.Json: the members this program calls, with the
// parsing and writing handed to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Windows.Data.Json
{
    public enum JsonValueType
    {
        Null,
        Boolean,
        Number,
        String,
        Array,
        Object
    }

    public interface IJsonValue
    {
        JsonValueType ValueType { get; }
        string GetString();
        JsonArray GetArray();
        JsonObject GetObject();
        string Stringify();
    }

    public class JsonValue : IJsonValue
    {
        internal JToken Token { get; }

        internal JsonValue(JToken token)
        {
            Token = token;
        }

        public static JsonValue CreateStringValue(string input) => new JsonValue(new JValue(input));

        public JsonValueType ValueType
        {
            get
            {
                switch (Token.Type)
                {
                    case JTokenType.Object: return JsonValueType.Object;
                    case JTokenType.Array: return JsonValueType.Array;
                    case JTokenType.String: return JsonValueType.String;
                    case JTokenType.Boolean: return JsonValueType.Boolean;
                    case JTokenType.Integer:
                    case JTokenType.Float: return JsonValueType.Number;
                    default: return JsonValueType.Null;
                }
            }
        }

        // As in WinRT, asking a value for another type than its own throws.
        public string GetString() => ValueType == JsonValueType.String ? (string)Token : throw new InvalidOperationException("Not a JSON string.");

        public JsonArray GetArray() => this as JsonArray ?? throw new InvalidOperationException("Not a JSON array.");

        public JsonObject GetObject() => this as JsonObject ?? throw new InvalidOperationException("Not a JSON object.");

        public string Stringify() => Token.ToString(Formatting.None);

        internal static IJsonValue From(JToken token)
        {
            switch (token)
            {
                case JArray array: return new JsonArray(array);
                case JObject obj: return new JsonObject(obj);
                default: return new JsonValue(token);
            }
        }

        // Dates stay strings, as JSON has them.
        internal static bool TryParseToken(string input, out JToken token)
        {
            try
            {
                using (var reader = new JsonTextReader(new StringReader(input ?? "")) { DateParseHandling = DateParseHandling.None })
                {
                    token = JToken.ReadFrom(reader);
                    return !reader.Read();
                }
            }
            catch (JsonException)
            {
                token = null;
                return false;
            }
        }
    }

    /// <summary>
    /// This stub offers only enumeration and Add, whereas the WinRT JsonArray is a full
    /// IList&lt;IJsonValue&gt; with an indexer, Count and removal. Add here also casts its argument
    /// to this stub's JsonValue.
    /// </summary>
    public sealed class JsonArray : JsonValue, IEnumerable<IJsonValue>
    {
        public JsonArray() : this(new JArray())
        {
        }

        internal JsonArray(JArray array) : base(array)
        {
        }

        public void Add(IJsonValue value) => ((JArray)Token).Add(((JsonValue)value).Token);

        public IEnumerator<IJsonValue> GetEnumerator() => Token.Children().Select(From).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public static bool TryParse(string input, out JsonArray result)
        {
            result = TryParseToken(input, out JToken token) && token is JArray array ? new JsonArray(array) : null;
            return result != null;
        }
    }

    /// <summary>
    /// The constructor is internal here and only TryGetValue is offered, whereas the WinRT
    /// JsonObject has a public constructor and is a full IDictionary&lt;string, IJsonValue&gt;.
    /// </summary>
    public sealed class JsonObject : JsonValue
    {
        internal JsonObject(JObject obj) : base(obj)
        {
        }

        public bool TryGetValue(string key, out IJsonValue value)
        {
            value = ((JObject)Token).TryGetValue(key, out JToken token) ? From(token) : null;
            return value != null;
        }
    }
}
