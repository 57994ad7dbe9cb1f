/*
 * Holds the two delivery links, grow house to warehouse and warehouse conveyor to sell house. It
 * gives delivery durations from a grow house, from a warehouse with one of its conveyors, or from
 * a conveyor alone.
 */
using System;
using DeliverySystem;

public interface ICityDeliveryController
{
    ICityDeliveryLinkage<IGrowHouseBehaviour, IWarehouseBehaviour> GrowhouseToWarehouse { get; }

    ICityDeliveryLinkage<IWarehouseConveyor, ISellHouseBehaviour> ConveyorToSellhouse { get; }

    TimeSpan CalculateDeliveryDuration(IGrowHouseBehaviour growhouse);

    TimeSpan CalculateDeliveryDuration(IWarehouseBehaviour warehouse, IWarehouseConveyor conveyor);

    TimeSpan CalculateDeliveryDuration(IWarehouseConveyor conveyor);

    bool IsAlternativeLinked(IGrowHouseBehaviour growhouse);
}
