/*
 * A grow house as a delivery source, with the employee who performs its deliveries.
 */
using DeliverySystem;

public interface IGrowHouseBehaviour : IBuildingBehaviour, IHarvestDeliveryStateOwner
{
    IEmployee DeliveryPerformer { get; }
}
