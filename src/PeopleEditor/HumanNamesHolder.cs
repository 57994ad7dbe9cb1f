/*
 * Holds serialized first-name lists per gender and a surname list, loaded from the pg_names
 * resource, and builds random full names from them. Load returns null when the resource string is
 * empty.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.Data;
using Core.Serialization;
using PeopleEditor;
using UnityEngine;

namespace PeopleEditor
{
    [SerializeObject]
    public class HumanNamesHolder
    {
        public const string Key = "pg_names";
        /// <summary>
        /// One generator per instance, used for every first-name and surname pick.
        /// </summary>
        private readonly System.Random _nameRandomizer = new System.Random();

        [SerializeProperty]
        public List<string> MaleNames { get; private set; }
        [SerializeProperty]
        public List<string> FemaleNames { get; private set; }

        [SerializeProperty]
        public List<string> Surnames { get; private set; }

        public static HumanNamesHolder Load()
        {
            string serializedData = MonoSingleton<AppResources>.Instance.ResourceManager.Evaluate<string>(Key);
            if (string.IsNullOrEmpty(serializedData))
                return null;
            HumanNamesHolder holder = Serialization.Serializer.DeSerializeFromString<HumanNamesHolder>(serializedData);
            return holder;
        }

        /// <summary>
        /// Joins a first name and a surname with one space. An empty list gives an empty part, so
        /// with no surnames the result is the first name followed by a trailing space.
        /// </summary>
        public string GetRandomFullName(HumanCharacteristic.Gender gender)
        {
            return GetRandomName(gender) + ' ' + GetRandomSurname();
        }
        /// <summary>
        /// Genders other than Male and Female leave names null, which yields an empty string.
        /// </summary>
        private string GetRandomName(HumanCharacteristic.Gender gender)
        {
            List<string> names = null;
            switch(gender)
            {
                case HumanCharacteristic.Gender.Male:
                    names = MaleNames;
                    break;
                case HumanCharacteristic.Gender.Female:
                    names = FemaleNames;
                    break;
            }
            if (names == null || names.Count == 0)
                return string.Empty;

            int i = _nameRandomizer.Next(names.Count);
            return names[i];
        }
        private string GetRandomSurname()
        {
            if (Surnames == null || Surnames.Count == 0)
                return string.Empty;

            int i = _nameRandomizer.Next(Surnames.Count);
            return Surnames[i];
        }
    }
}
