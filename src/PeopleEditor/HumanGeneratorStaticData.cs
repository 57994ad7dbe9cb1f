/*
 * Loads each holder the human generator reads, exactly once, through the private constructor
 * behind Load.
 */
using UnityEngine;

namespace PeopleEditor
{
    public class HumanGeneratorStaticData
    {
        public readonly HumanAssetUpdater HumanAssets;
        public readonly HumanStatsHolder StatsHolder;
        public readonly HumanSkinColorsHolder ColorHolder;
        public readonly HumanNamesHolder NameHolder;
        public readonly HumanSkinsHolder SkinHolder;
        public readonly HumanSuitsHolder SuitHolder;
        private HumanGeneratorStaticData()
        {
            // order is important
            HumanAssets = HumanAssetUpdater.Create();
            StatsHolder = HumanStatsHolder.Load();
            ColorHolder = HumanSkinColorsHolder.Load();
            NameHolder = HumanNamesHolder.Load();
            // HumanAssets must already exist here: SkinHolder.Load passes it to FillSkins, which
            // reads its skeleton data, and SuitHolder is aimed at its Skeleton below.
            SkinHolder = HumanSkinsHolder.Load(HumanAssets);
            SuitHolder = HumanSuitsHolder.Load();
            SuitHolder.TargetSkeleton = HumanAssets.Skeleton;
        }

        public static HumanGeneratorStaticData Load()
        {
            return new HumanGeneratorStaticData();
        }
    }
}
