/*
 * A delivery that can rebuild itself and return its token.
 */
namespace DeliverySystem
{
  public interface IRestoreableHarvestDelivery
  {
    HarvestDeliveryToken RestoreHarvestDelivery();
  }
}
