/*
 * Collects deliveries that can rebuild themselves into a delivery token.
 */
namespace DeliverySystem
{
  public interface IHarvestDeliveryRestorer
  {
    void RegisterForRestore(IRestoreableHarvestDelivery delivery);
  }
}
