/*
 * Holds the list of skin descriptions, loaded from the pg_skins resource and merged with the skins
 * of a Spine skeleton. It answers skin lookups by name and random citizen picks by gender. Load
 * deserializes the list and then calls FillSkins, which adds skeleton skins missing from the list
 * and sets each entry's State. Random picks go through per-gender tables that InitGenderTables
 * builds on first use and then keeps. Save writes the holder back to a file.
 */
using System;
using System.Collections.Generic;
using Core.Data;
using Core.Serialization;
using Core;
using UnityEngine;

namespace PeopleEditor
{
    public class HumanSkinsHolder
    {
        public const string Key = "pg_skins";

        public SkinInfo DefaultSkin;
        /// <summary>
        /// Serialized skin entries; FillSkins also appends entries for skeleton skins that are not
        /// listed here.
        /// </summary>
        public List<SkinInfo> skinInfoMap;

        /// <summary>
        /// Built lazily, once, and holds only Citizen skins, split into Male and Female.
        /// </summary>
        private Dictionary<HumanCharacteristic.Gender, UniformDistributionTable<SkinInfo>> _tables;

        /// <summary>
        /// Returns early once the tables are built, so skins added to the list afterwards are never
        /// picked. Each citizen skin goes in with the same weight 1, and skins of any other gender
        /// land in neither table.
        /// </summary>
        public void InitGenderTables()
        {
            if (_tables != null)
                return;

            _tables = new Dictionary<HumanCharacteristic.Gender, UniformDistributionTable<SkinInfo>>();
            UniformDistributionTable<SkinInfo> male = new UniformDistributionTable<SkinInfo>();
            UniformDistributionTable<SkinInfo> female = new UniformDistributionTable<SkinInfo>();
            for(int i=0;i<skinInfoMap.Count;i++)
            {
                SkinInfo skinInfo = skinInfoMap[i];
                if (skinInfo.skinAssignment != HumanCharacteristic.SkinAssignment.Citizen)
                    continue;
                if(skinInfo.skinGender == HumanCharacteristic.Gender.Male)
                {
                    male.AddSlot(1, skinInfo);
                }
                else if(skinInfo.skinGender == HumanCharacteristic.Gender.Female)
                {
                    female.AddSlot(1, skinInfo);
                }
            }
            _tables.Add(HumanCharacteristic.Gender.Female, female);
            _tables.Add(HumanCharacteristic.Gender.Male, male);
        }

        /// <summary>
        /// A null filter and Male both use the male table, Female uses the female table, and any
        /// other gender falls back to the male table.
        /// </summary>
        public SkinInfo GetRandomCitizenSkin(HumanCharacteristic.Gender? genderFilter = null)
        {
            InitGenderTables();

            if (genderFilter == null || genderFilter.Value == HumanCharacteristic.Gender.Male)
            {
                return _tables[HumanCharacteristic.Gender.Male].DataHit();
            }
            if(genderFilter.Value == HumanCharacteristic.Gender.Female)
            {
                return _tables[HumanCharacteristic.Gender.Female].DataHit();
            }

            return _tables[HumanCharacteristic.Gender.Male].DataHit();
        }

        /// <summary>
        /// The first entry with the exact name wins; an unknown name gives DefaultSkin.
        /// </summary>
        public SkinInfo GetSkin(string skinName)
        {
            for(int i=0;i<skinInfoMap.Count;i++)
            {
                if(skinInfoMap[i].skinName == skinName)
                {
                    return skinInfoMap[i];
                }
            }
            return DefaultSkin;
        }
        private bool CheckSkinInfo(SkinInfo info, HumanCharacteristic.SkinAssignment? assignmentFilter, HumanCharacteristic.Gender? genderFilter)
        {
            return info != null &&
                   (assignmentFilter == null || info.skinAssignment == assignmentFilter.Value) &&
                   (genderFilter == null || info.skinGender == genderFilter.Value);
        }

        /// <summary>
        /// An unknown name resolves to DefaultSkin, and a null result counts as male.
        /// </summary>
        public bool IsMaleSkin(string skinName)
        {
            SkinInfo info = GetSkin(skinName);
            return info == null || info.skinGender == HumanCharacteristic.Gender.Male;
        }

        public void Save(string path)
        {
            Serialization.Serializer.SerializeToFile(this, path);
        }

        public class SkinInfo
        {
            public string skinName;
            public HumanCharacteristic.Gender skinGender;
            public HumanCharacteristic.SkinAssignment skinAssignment;

            public string SkinColorSchemeName;
            public string SuitColorSchemeName;

            /// <summary>
            /// Set at runtime by FillSkins. Entries never matched to a skeleton skin keep the enum
            /// default, NotFound, because it is the first member.
            /// </summary>
            [SerializeIgnore]
            public SkinInfoStates State;
        }



        public enum SkinInfoStates
        {
            NotFound,
            New,
            Normal
        }


        /// <summary>
        /// Returns null for an empty resource; otherwise the skin list is merged with the asset
        /// updater's skeleton before the holder is returned.
        /// </summary>
        public static HumanSkinsHolder Load(HumanAssetUpdater assetUpdater)
        {
            string serializedData = MonoSingleton<AppResources>.Instance.ResourceManager.Evaluate<string>(Key);
            if (string.IsNullOrEmpty(serializedData))
                return null;
            HumanSkinsHolder holder = Serialization.Serializer.DeSerializeFromString<HumanSkinsHolder>(serializedData);
            holder.FillSkins(assetUpdater);
            return holder;
        }
        /// <summary>
        /// Without skeleton data it warns and returns, leaving the list, the states and DefaultSkin
        /// as they were loaded.
        /// </summary>
        private void FillSkins(HumanAssetUpdater assetUpdater)
        {
            if (assetUpdater.SkeletonData == null)
            {
                Debug.LogWarning("No skeletonDataAsset for DUMMY");
                return;
            }

            if (skinInfoMap == null)
            {
                skinInfoMap = new List<SkinInfo>();
            }
            
            List<string> existingSKins = new List<string>();
            Spine.Skin[] items = assetUpdater.SkeletonData.GetSkeletonData(true).skins.Items;
            for (var i = 0; i < items.Length; i++)
            {
                Spine.Skin skeletonSkin = items[i];
                // Skeleton skins whose name contains default are never added.
                if (skeletonSkin.name.Contains("default")) 
                    continue;

                SkinInfo info = skinInfoMap.Find(s => s.skinName == skeletonSkin.name);
                // A skeleton skin missing from the list is added as a male citizen with no color
                // scheme names set and State New; a listed one becomes Normal. Example: with skins
                // a and b in the list and b and c in the skeleton, b is Normal, c is added as New,
                // and a stays NotFound.
                if(info==null)
                {
                    info = new SkinInfo();
                    info.skinName = skeletonSkin.Name;
                    info.skinGender = HumanCharacteristic.Gender.Male;
                    info.skinAssignment = HumanCharacteristic.SkinAssignment.Citizen;
                    skinInfoMap.Add(info);
                    info.State = SkinInfoStates.New;
                }
                else
                {
                    info.State = SkinInfoStates.Normal;
                }
                existingSKins.Add(info.skinName);
            }

            // Gives GetSkin a fallback entry, named default, when the loaded data had none.
            if (DefaultSkin == null)
            {
                DefaultSkin = new SkinInfo()
                {
                    skinName = "default", 
                };  
            }
        }
    }
}
