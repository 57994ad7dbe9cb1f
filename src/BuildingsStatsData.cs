using System.Collections.Generic;
using static GameConstants.BuildingConstants;

/// <summary>
/// Modifiers from which BuildingsPropertiesCalculator derives a building's footfall, suspicion and
/// price; every zone, type and size of the city's buildings needs an entry.
/// </summary>
public class BuildingsStatsData
{
    public StatModifiers Footfall = new StatModifiers();
    public StatModifiers Suspicion = new StatModifiers();
    public PriceModifiers Price = new PriceModifiers();
    public InitialBuildingData InitialData = new InitialBuildingData();

    /// <summary>
    /// MinValue and MaxValue bound the stat for its bar in the buying window.
    /// </summary>
    public class StatModifiers
    {
        public Dictionary<BuildingZone, float> ZoneModifier = new Dictionary<BuildingZone, float>();
        public Dictionary<BuildingType, float> TypeModifier = new Dictionary<BuildingType, float>();
        public Dictionary<BuildingSize, float> SizeModifier = new Dictionary<BuildingSize, float>();
        public float MinValue;
        public float MaxValue;
    }

    public class PriceModifiers
    {
        public Dictionary<BuildingSize, int> SizeModifier = new Dictionary<BuildingSize, int>();
    }

    /// <summary>
    /// Number of weed containers a building of each type holds.
    /// </summary>
    public class InitialBuildingData
    {
        public Dictionary<BuildingType, int> MaxContainersData = new Dictionary<BuildingType, int>();
    }
}
