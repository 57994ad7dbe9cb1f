/*
 * Serializes a Unity AnimationCurve as a JSON object that maps each keyframe's time to a
 * three-number array of value, in-tangent and out-tangent, and rebuilds a new curve from that
 * object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PlayFab.Json;
using UnityEngine;

namespace JsonDotNet2.Extras.CustomConverters
{
    public class AnimationCurveConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof (AnimationCurve) == objectType;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var curve = (AnimationCurve) value;
            var dict = new Dictionary<string, float[]>();
            foreach (var key in curve.keys)
            {
                var arr = new[] {key.value, key.inTangent, key.outTangent};
                // The time key uses the invariant culture, so 0.5 is written as "0.5" and never as
                // "0,5". Two keyframes with the same time make Dictionary.Add throw.
                dict.Add(key.time.ToString(CultureInfo.InvariantCulture), arr);
            }
            serializer.Serialize(writer, dict);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Keys are read back as floats. Each array needs at least three numbers, or indexing
            // arr[2] throws. Keyframe fields other than time, value and tangents are not written,
            // so they are not restored.
            var dict = serializer.Deserialize<Dictionary<float, float[]>>(reader);

            var curve = new AnimationCurve();

            foreach (var item in dict)
            {
                var time = item.Key;
                var arr = item.Value;
                var val = arr[0];
                var intan = arr[1];
                var outtan = arr[2];

                curve.AddKey(new Keyframe(time, val, intan, outtan));
            }

            return curve;
        }
    }
}
