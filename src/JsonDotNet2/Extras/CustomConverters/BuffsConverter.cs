/*
 * Writes a Buffs object as whatever its GetState returns, and reads one back from a dictionary of
 * BuffTypes to float handed to the Buffs constructor.
 */
using System;
using PlayFab.Json;
using UnityEngine;
using System.Collections.Generic;

namespace JsonDotNet2.Extras.CustomConverters
{
    public class BuffsConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Buffs);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var buffs = (Buffs) value;
            serializer.Serialize(writer, buffs.GetState());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // For a round trip, the JSON written by GetState has to deserialize as this
            // BuffTypes-to-float map.
            var dict = serializer.Deserialize<Dictionary<GameConstants.BuffTypes, float>>(reader);

            var buffs = new Buffs(dict);
            return buffs;
        }
    }
}
