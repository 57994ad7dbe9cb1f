/*
 * Converts a Unity Bounds to and from JSON through a private six-float object holding the center
 * and extents. The size is not stored, since Bounds derives it from the extents.
 */
using System;
using PlayFab.Json;
using UnityEngine;

namespace JsonDotNet2.Extras.CustomConverters
{
    public class BoundsConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof (Bounds) == objectType;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var bounds = (Bounds) value;
            // Only center and extents are copied. A box centred at (1,2,3) with size (4,4,4) is
            // written as cx=1, cy=2, cz=3, ex=2, ey=2, ez=2.
            var serialized = new BoundsSerialized
                                 {
                                     cx = bounds.center.x,
                                     cy = bounds.center.y,
                                     cz = bounds.center.z,
                                     ex = bounds.extents.x,
                                     ey = bounds.extents.y,
                                     ez = bounds.extents.z
                                 };
            serializer.Serialize(writer, serialized);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Bounds is a struct, so center and extents are set on this local value and the filled
            // copy is returned boxed.
            var result = new Bounds();

            var desObj = serializer.Deserialize<BoundsSerialized>(reader);

            result.center = new Vector3(desObj.cx, desObj.cy, desObj.cz);
            result.extents = new Vector3(desObj.ex, desObj.ey, desObj.ez);
            return result;
        }

        /// <summary>
        /// Property names cx..ez are the JSON field names, so renaming them changes the stored
        /// format.
        /// </summary>
        private class BoundsSerialized
        {
            public float cx { get; set; }
            public float cy { get; set; }
            public float cz { get; set; }
            public float ex { get; set; }
            public float ey { get; set; }
            public float ez { get; set; }
        }
    }
}
