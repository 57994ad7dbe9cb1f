/*
 * Behaviour state for a warehouse, holding its conveyors, storage and delivery manager;
 * CreateController builds a WarehouseBehaviourController and initializes it with this state and
 * the building.
 */
using System;
using System.Collections.Generic;

public class WarehouseBehaviourState : BuildingBehaviourState
{
    public List<ConveyorState> Conveyors;
    public StorageState Storage;
    public WarehouseManagerState DeliveryManager;

    public override IBuildingBehaviourController CreateController(IBuildingController building)
    {
        var result = new WarehouseBehaviourController();
        result.Init(this, building);
        return result;
    }
}

public class WarehouseManagerState
{
    public int Container;
    public int conveyor;

    public DateTime StartTime;
    public TimeSpan Duration;

    public bool isPause;
    public float LeftTime;

    /// <summary>
    /// Container and conveyor start at -1 rather than 0, so they are not valid indices into any
    /// list; the time and pause fields keep their type defaults.
    /// </summary>
    public static WarehouseManagerState CreateDefault()
    {
        WarehouseManagerState defaultManagerState = new WarehouseManagerState
        {
            Container = -1,
            conveyor = -1
        };

        return defaultManagerState;
    }
}
