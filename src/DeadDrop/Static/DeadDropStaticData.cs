/*
 * Configuration for dead drop generation, audio and packs. The generator reads the rarity, bonus,
 * seed-count and currency fields, the sound controller reads the audio keys, and packs list what
 * can be bought.
 */
using System.Collections.Generic;
using PlantsModels;

namespace DeadDrop.Static
{
    public class DeadDropStaticData
    {
        /// <summary>
        /// One table per card slot, so the length of this list is the number of cards in a case.
        /// </summary>
        public List<DistributionTable<GameConstants.Rarity>> RarityDistributions;
        /// <summary>
        /// Keyed by rarity. Generate needs an entry for every rarity that the slot tables can
        /// produce.
        /// </summary>
        public Dictionary<GameConstants.Rarity, UniqueHitsDistributionTable<DeadDropCardBonusType>> BonusDistributions;
        public DistributionTable<int> NumberOfSeedsDistributions;
        public SoftCurrencyCoefficients CurrencyCoeffs;
        public AudioSettings Audio;
        public List<DeadDropPackData> Packs;        
        
        /// <summary>
        /// Drives the soft currency range: the low end is K1 + K1 * level / K2 and the high end is
        /// K times that. At level 0 this gives 50 to 75.
        /// </summary>
        public class SoftCurrencyCoefficients
        {
            public float K = 1.5f;
            public float K1 = 50;
            public float K2 = 10;
        }
                
        public class AudioSettings
        {
            public string BoxOpenKey = "Box_Open";
            public string BoxReverseKey = "Box_Reverse";
            public string CardOutKey = "Card_Out";
            public string CardReverseKey = "Card_Reverse";
            public string ChimesLoopKey = "Chimes_Loop";
            public string DropBoxKey = "Drop_Box";
            public string OpenCardCommonKey = "Open_Card";
            public string OpenCardSpecialKey = "Open_Special_Card";
            /// <summary>
            /// By default the rare reveal uses the same key as the special reveal.
            /// </summary>
            public string OpenCardRareKey = "Open_Special_Card";
            public string SelectCardKey = "Select_Card";
            public string StopCardKey = "Stop_Card";
        }               
    }
}
