// Stand-in for PlayFab.Json: a converter base that Newtonsoft.Json runs, handing the game's converters wrapped reader, writer and serializer.
using System;

namespace PlayFab.Json
{
    public abstract class JsonConverter : Newtonsoft.Json.JsonConverter
    {
        public abstract void WriteJson(JsonWriter writer, object value, JsonSerializer serializer);

        public abstract object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer);

        public sealed override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            WriteJson(new JsonWriter(writer), value, new JsonSerializer(serializer));
        }

        public sealed override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            return ReadJson(new JsonReader(reader), objectType, existingValue, new JsonSerializer(serializer));
        }
    }

    /// <summary>
    /// These reader and writer wrappers expose no members, unlike Json.NET's (no Read, TokenType,
    /// Value or WriteValue), so a converter can only pass them to JsonSerializer.
    /// </summary>
    public sealed class JsonReader
    {
        internal readonly Newtonsoft.Json.JsonReader Inner;

        internal JsonReader(Newtonsoft.Json.JsonReader inner)
        {
            Inner = inner;
        }
    }

    public sealed class JsonWriter
    {
        internal readonly Newtonsoft.Json.JsonWriter Inner;

        internal JsonWriter(Newtonsoft.Json.JsonWriter inner)
        {
            Inner = inner;
        }
    }

    public sealed class JsonSerializer
    {
        private readonly Newtonsoft.Json.JsonSerializer _inner;

        internal JsonSerializer(Newtonsoft.Json.JsonSerializer inner)
        {
            _inner = inner;
        }

        public void Serialize(JsonWriter writer, object value)
        {
            _inner.Serialize(writer.Inner, value);
        }

        public T Deserialize<T>(JsonReader reader)
        {
            return _inner.Deserialize<T>(reader.Inner);
        }
    }
}
