using System;
using PlantsModels;
using System.Collections.Generic;

namespace PlantsModels
{
    public class PlantState
    {
        public string StrainName;
        public DateTime WroteTime;
        public GrowingState GrowingState;
        public List<GameConstants.Plant.GrowthStates> WateredStates;
        /// <summary>
        /// Progress is a float with no range enforced here.
        /// </summary>
        public float Progress;
        /// <summary>
        /// What is left to harvest on a ripe plant; null when the plant was saved before it was ripe.
        /// </summary>
        public int? Yield;
    }
}
