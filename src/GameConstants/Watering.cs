using System.Collections.Generic;

namespace GameConstants
{
    public static class Watering
    {
        /// <summary>
        /// Successful count added by watering inside a state's watering window.
        /// </summary>
        public static readonly Dictionary<Plant.GrowthStates, int> WateringSuccesfullBonus = new Dictionary<Plant.GrowthStates, int>
        {
            { Plant.GrowthStates.Seedling, 0 },
            { Plant.GrowthStates.Vegetation, 1 },
            { Plant.GrowthStates.Flowering, 1 },
            { Plant.GrowthStates.Ripe, 0 }
        };
    }
}
