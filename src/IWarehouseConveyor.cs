/*
 * A warehouse conveyor as a delivery source: its warehouse, id, delivery performer and observable
 * delivery state.
 */
using DeliverySystem;

public interface IWarehouseConveyor : IHarvestDeliveryStateOwner
{
    IWarehouseBehaviour Warehouse { get; }

    int Id { get; }

    IEmployee DeliveryPerformer { get; }

    IReadOnlyProperty<HarvestDeliveryStates> DeliveryState { get; }
}
