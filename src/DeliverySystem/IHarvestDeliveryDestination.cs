/*
 * Receives harvest: it answers when a token's delivery begins, hands back a Harvest when that
 * delivery finishes, and gives its city identifier.
 */
namespace DeliverySystem
{
  public interface IHarvestDeliveryDestination
  {
    IReadOnlyProperty<bool> CanReceiveHarvest { get; }

    bool DeliveryBegan(HarvestDeliveryToken token);

    Harvest DeliveryFinished(HarvestDeliveryToken token);

    CityObjectIdentifier GetCityIdentifier();
  }
}
