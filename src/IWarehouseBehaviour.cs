/*
 * A warehouse behaviour that is also a delivery destination, with an observable set of conveyors
 * and a lookup of a conveyor by int id.
 */
using System.Collections.ObjectModel.Extensions;
using DeliverySystem;

public interface IWarehouseBehaviour : IBuildingBehaviourController, IHarvestDeliveryDestination
{
    IObservableReadonlyCollection<ConveyorController> Conveyors { get; }

    IWarehouseConveyor ResolveConveyor(int id);
}
