/*
 * Holds the skin color schemes and suit color schemes loaded from the pg_colors resource and turns
 * them into concrete colors. The generator asks GetColorScheme for a skin's color list and
 * GetSuitColorSchemeCalculated for a map from slot names to colors. Both lookups match by exact
 * name and take the first hit.
 */
using System.Collections.Generic;
using Core;
using Core.Data;
using Core.Serialization;
using UnityEngine;

namespace PeopleEditor
{
    public class HumanSkinColorsHolder
    {
        public const string Key = "pg_colors";

        public ColorScheme[] ColorSchemes;

        public SuitColorScheme[] SuitColorSchemes;
        public string[] SlotsMask;
        public string[] ExplicitSlots;

        /// <summary>
        /// Returns null for an empty resource. After deserializing, missing SlotsMask, ColorSchemes
        /// and SuitColorSchemes arrays become empty so the lookups can loop over them;
        /// ExplicitSlots is left as loaded.
        /// </summary>
        public static HumanSkinColorsHolder Load()
        {
            string serializedData = MonoSingleton<AppResources>.Instance.ResourceManager.Evaluate<string>(Key);
            if (string.IsNullOrEmpty(serializedData))
                return null;
            HumanSkinColorsHolder holder = Serialization.Serializer.DeSerializeFromString<HumanSkinColorsHolder>(serializedData);
            if (holder.SlotsMask == null)
                holder.SlotsMask = new string[0];
            if (holder.ColorSchemes == null)
                holder.ColorSchemes = new ColorScheme[0];
            if (holder.SuitColorSchemes == null)
                holder.SuitColorSchemes = new SuitColorScheme[0];
            return holder;
        }

        /// <summary>
        /// Returns null when no scheme has that name.
        /// </summary>
        public ColorScheme GetColorScheme(string schemaName)
        {
            for(int i=0;i<ColorSchemes.Length;i++)
            {
                if(ColorSchemes[i].Name==schemaName)
                {
                    return ColorSchemes[i];
                }
            }
            return null;
        }
        public SuitColorScheme GetSuitColorScheme(string schemaName)
        {
            for (int i = 0; i < SuitColorSchemes.Length; i++)
            {
                if (SuitColorSchemes[i].Name == schemaName)
                {
                    return SuitColorSchemes[i];
                }
            }
            return null;
        }

        /// <summary>
        /// An unknown scheme name yields an empty map rather than null, so the human simply gets no
        /// suit colors.
        /// </summary>
        public Dictionary<string, Color> GetSuitColorSchemeCalculated(string schemaName)
        {
            SuitColorScheme suitColorScheme = GetSuitColorScheme(schemaName);
            if (suitColorScheme == null)
            {
                return new Dictionary<string, Color>();
            }
            else
            {
                return suitColorScheme.CreateSlotsColors();
            }
        }

        public class ColorScheme
        {
            public string Name;
            public Color[] Colors;

            public override string ToString()
            {
                return string.Format("Color Scheme: {0}, {1} colors", string.IsNullOrEmpty(Name) ? "Default" : Name, Colors == null ? 0 : Colors.Length);
            }
        }

        public class SuitColorScheme
        {
            public string Name;
            public SuitSlot[] Slots;
            /// <summary>
            /// A group of slot names that share one color drawn from Colors.
            /// </summary>
            public class SuitSlot
            {
                public string[] Slots;

                public Color[] Colors;
            }

            /// <summary>
            /// Each group draws one color and writes it to all of its slot names, so those slots
            /// always match. A group with no colors is skipped, and a slot named in more than one
            /// group keeps the color of the last group. Example: groups (shirt, sleeve) with red or
            /// blue and (shirt) with green give sleeve red or blue and shirt green.
            /// </summary>
            public Dictionary<string,Color> CreateSlotsColors()
            {
                Dictionary<string, Color> coloredSlots = new Dictionary<string, Color>();

                for(int i=0;i<Slots.Length;i++)
                {
                    string[] slots = Slots[i].Slots;
                    Color[] colors = Slots[i].Colors;

                    if (colors.Length == 0)
                        continue;

                    Color randomColor = colors[UnityEngine.Random.Range(0,colors.Length)];

                    for (int j=0;j<slots.Length;j++)
                    {
                        coloredSlots[slots[j]] = randomColor;
                    }
                }
                return coloredSlots;
            }

            public override string ToString()
            {
                return string.Format("Suit Color Scheme: {0}, {1} slots", string.IsNullOrEmpty(Name) ? "Default" : Name, Slots == null ? 0 : Slots.Length);
            }
        }
    }
}
