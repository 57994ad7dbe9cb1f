/// <summary>
/// A sell house as a delivery destination: conveyors link to it and customers buy its weed.
/// </summary>
public interface ISellHouseBehaviour : IBuildingBehaviour, DeliverySystem.IHarvestDeliveryDestination
{
    bool HasWeed(string plantStraint = "");
}
