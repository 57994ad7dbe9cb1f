/*
 * Serializable analytics bookkeeping made of one-time flags, counters, TimeSpan marks and keyed
 * tallies, with per-level figures kept separately in LevelAnalyticsState. It has no behaviour of
 * its own; other code reads and updates these fields directly.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Core.Analytics
{
    public class AnalyticsState
    {
        public bool IsAllBuildingsOverfilled;
        public bool IsFirstTutorialGrow;
        public bool IsFirstBuySeed;
        public bool IsFirstGrow;
        public bool IsFirstHarvest;
        public bool IsFirstTrade;
        public bool IsFirstBuildingBought;
        public bool IsFirstBuildingUpgraded;
        public bool IsFirstCelebrityBuyPack;
        public bool IsHiredCharacter;
        public bool IsHiredCelebrity;
        public bool IsFoundCelebrity;
        public bool IsBoughtDeadDrop;
        public bool IsFirstOpenBoughtDeadDrop;
        public bool IsFirstDDReceivedInQuest;
        public bool IsTutorialFinishSendEvent;

        public int FoundCelebrityCount;
        public int NumFiredPeople;
        public int CantBuyDesiredWeedsCount;
        public int HasWeedCount;
        public int HasNoWeedCount;
        public int DDPurchasedCount;
        public int QuestsComplited;
        
        /// <summary>
        /// Starts as an empty string rather than null on a new instance.
        /// </summary>
        public string FirstTutorialBlockId = string.Empty;

        /// <summary>
        /// Every TimeSpan mark in this class starts at zero on a new instance.
        /// </summary>
        public TimeSpan TimeInGame = TimeSpan.FromSeconds(0);
        public TimeSpan TutorialStart = TimeSpan.FromSeconds(0);
        public TimeSpan TutorialPreviousSceneFinish = TimeSpan.FromSeconds(0);
        public TimeSpan AllBuildingsOverfilledStart = TimeSpan.FromSeconds(0);
        public TimeSpan TimeWithoutMoneyStart = TimeSpan.FromSeconds(0);
        public TimeSpan FirstDDCaseBought = TimeSpan.FromSeconds(0);
        public TimeSpan FirstBuildingBoughtTime = TimeSpan.FromSeconds(0);
        public TimeSpan FirstPlantStartGrowTime = TimeSpan.FromSeconds(0);
        public TimeSpan FirstCantBuyDesiredWeedTime = TimeSpan.FromSeconds(0);

        /// <summary>
        /// All four dictionaries are created inline, so a new instance can be written to without
        /// null checks.
        /// </summary>
        public Dictionary<string, int> StrainsDemanded = new Dictionary<string, int>();
        public Dictionary<string, string> MoneyEndedParams = new Dictionary<string, string>();
        public Dictionary<string, BuildingOverfilledData> BuildingOverfilledData = new Dictionary<string, BuildingOverfilledData>();
        public Dictionary<string, TimeSpan> QuestsTimers = new Dictionary<string, TimeSpan>();

        /// <summary>
        /// Also created inline, but its own dictionaries are not.
        /// </summary>
        public LevelAnalyticsState LevelState = new LevelAnalyticsState();
    }

    /// <summary>
    /// LevelStartTimeInGame has no initializer and defaults to a zero TimeSpan.
    /// </summary>
    public class LevelAnalyticsState
    {
        public TimeSpan LevelStartTimeInGame;
        public int NumCompletedQuests;
        public int NumFoundedCelebrities;
        public int NumHarvestPlants;
        public int NumHarvestStrains;
        public int NumSpendMoney;
        public int NumEarnMoney;
        public int NumHiredStaff;
        /// <summary>
        /// These three dictionaries have no initializer and stay null until something assigns them.
        /// </summary>
        public Dictionary<string, int> NumTotalSeeds;
        public Dictionary<string, int> NumTotalSeedsSold;
        public Dictionary<string, int> SeedsRequested;
    }
}
