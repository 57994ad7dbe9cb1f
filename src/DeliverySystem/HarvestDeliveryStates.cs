/*
 * Delivery states of a harvest source, from having no link to being available.
 */
namespace DeliverySystem
{
  public enum HarvestDeliveryStates
  {
    NoDeliveryLink,
    NothingToDeliver,
    DestinationStorageIsNotReady,
    DeliveryInProgress,
    DeliveryIsPause,
    DeliveryAvailable
  }
}
