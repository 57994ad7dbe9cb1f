/*
 * An owner that can be asked to recompute its delivery state.
 */
namespace DeliverySystem
{
  public interface IHarvestDeliveryStateOwner
  {
    void UpdateDeliveryState();
  }
}
