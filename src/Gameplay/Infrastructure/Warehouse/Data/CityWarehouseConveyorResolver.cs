/*
 * Extends the building-behaviour identifier to point at one conveyor, chosen by ConveyorId, inside
 * a warehouse. Resolution first resolves and caches the building behaviour through the base class,
 * then asks it for the conveyor. The conveyor is cached once found. BaseType is narrowed to
 * IWarehouseConveyor, so CanResolve answers for conveyors.
 */
using Core.Serialization;
using UnityEngine;
    /// <summary>
    /// CityObjectIdentifier that retrieves dynamically the resolved conveyor
    /// </summary>
    public class CityWarehouseConveyorResolver : CityBuildingBehaviourIdentifier
    {
        public int ConveyorId;
        
        [SerializeIgnore]
        private IWarehouseConveyor _resolvedConveyor;

        protected override System.Type BaseType => typeof(IWarehouseConveyor);

        protected override object ResolveCityObject(ICityController city)
        {
            return ResolveWarehouseConveyor(city);
        }
        
        public IWarehouseConveyor ResolveWarehouseConveyor(ICityController city)
        {
            var bb = ResolveBuildingBehaviour(city);
            return ResolveWarehouseConveyor(bb);
        }

        /// <summary>
        /// The conveyor is fetched only when not cached and the behaviour belongs to a
        /// Warehouse-type building implementing IWarehouseBehaviour. A null result from
        /// ResolveConveyor is retried on the next call.
        /// </summary>
        private IWarehouseConveyor ResolveWarehouseConveyor(IBuildingBehaviour warehouse)
        {
            if (_resolvedConveyor == null && 
                warehouse != null && 
                warehouse.Building.Type.Type == GameConstants.BuildingConstants.BuildingType.Warehouse)
            {
                var warehouseBehaviour = (warehouse as IWarehouseBehaviour);
                if (warehouseBehaviour != null)
                {
                    _resolvedConveyor = warehouseBehaviour.ResolveConveyor(ConveyorId);
                }
            }
            return _resolvedConveyor;
        }

        /// <summary>
        /// Only the conveyor cache is seeded. Resolving still looks up the building by id through
        /// the base class, but then returns the cached conveyor.
        /// </summary>
        public static CityWarehouseConveyorResolver Create(IWarehouseConveyor conveyor)
        {
            return new CityWarehouseConveyorResolver()
            {
                _resolvedConveyor = conveyor,
                BuildingId = conveyor.Warehouse.Building.Id,
                ConveyorId = conveyor.Id
            };
        }
    }
