/*
 * Source side of a delivery: begins on a token and subtracts delivered harvest.
 */
namespace DeliverySystem
{
  public interface IHarvestDeliverySource
  {
    bool IsWaitingForRestore { get; set; }

    bool BeginDelivery(HarvestDeliveryToken token);

    void SubtractDeliveredHarvest(Harvest package);
  }
}
