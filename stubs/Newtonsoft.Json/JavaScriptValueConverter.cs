// Stands in for the reading side of Json.NET 1.x, where JsonSerializer.Deserialize gave back JavaScriptObject and
// JavaScriptArray (numbers as long or double, dates as the strings they were written as). Later Json.NET gives
// JObject/JArray instead, so `Deserialize(reader, typeof(JavaScriptObject))` reads the whole tree through this
// converter. Writing is left to Json.NET, which writes the two types as the dictionary and list they are.
using System;

namespace Newtonsoft.Json
{
    internal class JavaScriptValueConverter : JsonConverter
    {
        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(JavaScriptObject) || objectType == typeof(JavaScriptArray);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            DateParseHandling dateParseHandling = reader.DateParseHandling;
            reader.DateParseHandling = DateParseHandling.None;
            try
            {
                return ReadValue(reader);
            }
            finally
            {
                reader.DateParseHandling = dateParseHandling;
            }
        }

        private static object ReadValue(JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    JavaScriptObject o = new JavaScriptObject();
                    while (Read(reader) && reader.TokenType == JsonToken.PropertyName)
                    {
                        string name = (string)reader.Value;
                        Read(reader);
                        o[name] = ReadValue(reader);
                    }
                    return o;
                case JsonToken.StartArray:
                    JavaScriptArray a = new JavaScriptArray();
                    while (Read(reader) && reader.TokenType != JsonToken.EndArray)
                    {
                        a.Add(ReadValue(reader));
                    }
                    return a;
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return null;
                default:
                    return reader.Value;
            }
        }

        // the served reader throws on JSON that ends inside an object or array: so does this one
        private static bool Read(JsonReader reader)
        {
            if (!reader.Read()) throw new JsonReaderException("Unexpected end when reading JSON. Path '" + reader.Path + "'.");
            return true;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
