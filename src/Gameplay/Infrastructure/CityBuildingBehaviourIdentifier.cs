/*
 * Refers to a building's behaviour by BuildingId so the reference can be serialised and resolved
 * again against a city. The resolved behaviour is cached in a field excluded from serialisation.
 * Create seeds both the id and the cache.
 */
using Core.Serialization;
using System;

    /// <summary>
    /// CityObjectIdentifier that retrieves dynamically the behaviour of a building
    /// </summary>
    public class CityBuildingBehaviourIdentifier : CityObjectIdentifier
    {
        public string BuildingId;

        [SerializeIgnore]
        private IBuildingBehaviour _resolvedBuildingBehaviour;

        protected override Type BaseType => typeof(IBuildingBehaviour);

        protected override object ResolveCityObject(ICityController city)
        {
            return ResolveBuildingBehaviour(city);
        }

        /// <summary>
        /// The city is searched only while the cache is empty. An unknown id leaves it null, so the
        /// lookup is retried on the next call.
        /// </summary>
        public IBuildingBehaviour ResolveBuildingBehaviour(ICityController city)
        {
            if (_resolvedBuildingBehaviour == null)
            {
                var building = city.GetBuilding(BuildingId);
                if (building != null)
                {
                    _resolvedBuildingBehaviour = building.Behaviour;
                }
            }
            return _resolvedBuildingBehaviour;
        }

        public static CityBuildingBehaviourIdentifier Create(IBuildingBehaviour buildingBehaviour)
        {
            return new CityBuildingBehaviourIdentifier()
            {
                BuildingId = buildingBehaviour.Building.Id,
                _resolvedBuildingBehaviour = buildingBehaviour
            };
        }
    }
