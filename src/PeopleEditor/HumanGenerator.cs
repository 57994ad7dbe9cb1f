/*
 * Builds random HumanType records for common humans from the static data holders: rarity, gender
 * and skin, a full name, stats for the user level, a skin color and per-slot suit colors. The
 * overloads chain downward: the name-checking one calls the skin-name one, which picks a random
 * gender and citizen skin, or looks up a named skin, and hands it to the SkinInfo overload that
 * fills the record. The record's gender is taken from the chosen skin, not from the random gender.
 * RecalculateHumanStats is public, so stats can also be recomputed for an existing record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PeopleEditor
{
    public class HumanGenerator
    {
        private readonly HumanGeneratorStaticData _data;
        public HumanGenerator(HumanGeneratorStaticData staticData)
        {
            _data = staticData;
        }
        public HumanStatsHolder StatsHolder
        {
            get { return _data.StatsHolder; }
        }
        public HumanSkinColorsHolder ColorHolder
        {
            get { return _data.ColorHolder; }
        }
        public HumanNamesHolder NameHolder
        {
            get { return _data.NameHolder; }
        }
        public HumanSkinsHolder SkinHolder
        {
            get { return _data.SkinHolder; }
        }
        public HumanSuitsHolder SuitHolder
        {
            get { return _data.SuitHolder; }
        }
     
        /// <summary>
        /// Static, so every generator instance shares it for random enum picks.
        /// </summary>
        private static readonly System.Random GenderRandom = new System.Random();

        public HumanType GenerateHumanType(int userLevel, ICollection<string> existingNames)
        {
            HumanType data = GenerateHumanType(userLevel);
            VerifyName(data, existingNames);
            return data;
        }

        /// <summary>
        /// A null or empty skinName picks a random citizen skin of the random gender; otherwise
        /// GetSkin looks the name up and falls back to the default skin.
        /// </summary>
        public HumanType GenerateHumanType(int userLevel, string skinName = null)
        {
            HumanCharacteristic.Gender gender = RandomEnum<HumanCharacteristic.Gender>();
            HumanSkinsHolder.SkinInfo skin = string.IsNullOrEmpty(skinName)
                ? SkinHolder.GetRandomCitizenSkin(gender)
                : SkinHolder.GetSkin(skinName);
            
            return GenerateHumanType(userLevel, skin);
        }
        public HumanType GenerateHumanType(int userLevel, HumanSkinsHolder.SkinInfo skin)
        {
            HumanType data = new HumanType {View = new HumanViewType()};

            data.Rarity = GenerateRarity();
            data.Gender = skin.skinGender;
            data.Recognition = HumanCharacteristic.Recognition.Common;
            data.Id = NameHolder.GetRandomFullName(data.Gender);
            RecalculateHumanStats(data, userLevel);

            data.View.skin = skin.skinName;

            HumanSkinColorsHolder.ColorScheme colorScheme = ColorHolder.GetColorScheme(skin.SkinColorSchemeName);
            // Random.Range with ints excludes the upper bound, so the index is out of range only
            // when the scheme has no colors: Range(0, 0) returns 0, and the human gets white.
            int colorRandom = UnityEngine.Random.Range(0,colorScheme.Colors.Length);
            if (colorRandom >= colorScheme.Colors.Length)
            {
                data.View.color = Color.white;
            }
            else
            {
                data.View.color = colorScheme.Colors[colorRandom];
            }

            Dictionary<string, Color> suitScheme = ColorHolder.GetSuitColorSchemeCalculated(skin.SuitColorSchemeName);
            data.View.SuitColorScheme = suitScheme;

            return data;
        }

        public void RecalculateHumanStats(HumanType data, int userLevel)
        {
            StatsPattern statsPattern = StatsHolder.GetPatternForRarity(data.Rarity,userLevel);
            data.Strength = statsPattern.strengthPercent;
			data.Speed = statsPattern.speedPercent; 
            data.Intelligence = statsPattern.intelligencePercent;
            data.Charisma = statsPattern.charismaPercent;
        }

        private static T RandomEnum<T>()
        {
            Array values = Enum.GetValues(typeof(T));
            return (T)values.GetValue(GenderRandom.Next(values.Length));
        }

        /// <summary>
        /// Re-rolls the full name until it is not in existingNames. The counter throws on its
        /// 10000th increment, so at most 9999 re-rolls happen, and a null or empty collection skips
        /// the check.
        /// </summary>
        private void VerifyName(HumanType data, ICollection<string> existingNames)
        {
            if (existingNames == null || existingNames.Count == 0)
                return;

            int localCounter = 0;
            while (existingNames.Contains(data.Id))
            {
                if (++localCounter >= 10000)
                {
                    throw new InvalidOperationException("Failed to create unique name");
                }

                data.Id = NameHolder.GetRandomFullName(data.Gender);
            }
        }

        /// <summary>
        /// Random.value lies in [0, 1], so about 95% of draws are Ordinary, values from 0.95 give
        /// Rare and values from 0.99 give Unique. The second check overrides the first, so 0.97
        /// gives Rare and 0.995 gives Unique.
        /// </summary>
        private HumanCharacteristic.Rarity GenerateRarity()
        {
            float probability = UnityEngine.Random.value;

            HumanCharacteristic.Rarity rarity = HumanCharacteristic.Rarity.Ordinary;

            if(probability>=0.95f)
            {
                rarity = HumanCharacteristic.Rarity.Rare;
            }

            if(probability>=0.99f)
            {
                rarity = HumanCharacteristic.Rarity.Unique;
            }

            return rarity;
        }
    }
}
