using System.Collections.Generic;
using GameConstants;

namespace PlantsModels
{
    /// <summary>
    /// PlantGrowPeriods holds each growth state's share of the grow time (every state, summing to 1).
    /// PlantWateringPeriods holds, per state, the final share of that state in which watering is open.
    /// </summary>
    public class PlantsStaticData
    {
        public List<PlantStrainType> Strains = new List<PlantStrainType>();
        public PlantsPointsData PointsCoefficients;
        public Dictionary<Plant.GrowthStates, float> PlantGrowPeriods = new Dictionary<Plant.GrowthStates, float>();
        public Dictionary<Plant.GrowthStates, float> PlantWateringPeriods = new Dictionary<Plant.GrowthStates, float>();

        /// <summary>
        /// Example: a Rare strain that eases Pain gives "Rare · Pain".
        /// </summary>
        public string GenerateSubTitle(PlantStrainType strain)
        {
            return strain.Effect == CureEffects.None ? strain.Rarity.ToString() : strain.Rarity + " · " + strain.Effect;
        }

        /// <summary>
        /// Takes over the other data's contents; a null argument changes nothing.
        /// </summary>
        public void Update(PlantsStaticData data)
        {
            if (data == null)
            {
                return;
            }
            Strains = data.Strains;
            PointsCoefficients = data.PointsCoefficients;
            PlantGrowPeriods = data.PlantGrowPeriods;
            PlantWateringPeriods = data.PlantWateringPeriods;
        }
    }
}
