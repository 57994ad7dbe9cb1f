using System.Collections.Generic;
using Content.Building;
using GameConstants;

namespace Gameplay.Infrastructure.Cities.StaticData
{
    /// <summary>
    /// Static data of the city: its buildings and their behaviours, stats and prices, the delivery
    /// settings and the resource keys of the city's navigation data.
    /// </summary>
    public class CityStaticData
    {
        public List<BuildingType> Buildings = new List<BuildingType>();

        /// <summary>
        /// Building types that cannot be bought in this version.
        /// </summary>
        public List<BuildingConstants.BuildingType> LockedTypes = new List<BuildingConstants.BuildingType>();

        /// <summary>
        /// Start states of buildings that a new game does not begin empty.
        /// </summary>
        public List<BuildingState> PresetBuildings = new List<BuildingState>();

        public BuildingsStatsData BuildingsStats = new BuildingsStatsData();
        public CityDeliveryStaticData Delivery = new CityDeliveryStaticData();
        public BuildingsCameraData BuildingsCamera;

        /// <summary>
        /// Price coefficient of each building level: level n costs the building's price times
        /// BuildingUpgradePriceKoefs[n].
        /// </summary>
        public List<float> BuildingUpgradePriceKoefs = new List<float>();

        /// <summary>
        /// Item buffs that the equipment of each building type can use.
        /// </summary>
        public Dictionary<BuildingConstants.BuildingType, List<BuffTypes>> AllowedBuffTypes = new Dictionary<BuildingConstants.BuildingType, List<BuffTypes>>();

        /// <summary>
        /// Behaviour data of each building, by building id.
        /// </summary>
        public Dictionary<string, BuildingBehaviourType> BuildingBehaviours = new Dictionary<string, BuildingBehaviourType>();

        public string NavigationGraphKey;
        public string CitizenCrossRoadSystemKey;
        public string SpawnDestroyCityKey;

        /// <summary>
        /// Null when the building has no behaviour data.
        /// </summary>
        public BuildingBehaviourType GetBuildingBehaviour(BuildingType type)
        {
            BuildingBehaviourType result;
            return type.Id != null && BuildingBehaviours.TryGetValue(type.Id, out result) ? result : null;
        }
    }
}
