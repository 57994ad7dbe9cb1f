/*
 * Plain timed process token for warehouse-to-conveyor moves. It raises Finished only when not
 * cancelled and exposes the base restore for saved timing.
 */
using System;
using GameProcessTokens;

public class WarehouseDeliveryToken : GameProcessToken
{
  public event Action<WarehouseDeliveryToken> Finished;

  public WarehouseDeliveryToken()
      : base(false)
  {
  }

  protected override void OnFinished()
  {
    if (Cancelled)
    {
      return;
    }

    if (Finished != null)
    {
      Finished(this);
    }
  }

  public bool RestoreDelivery(DateTime startTime, TimeSpan duration, float leftTime, bool isPause)
  {
    return Restore(startTime, duration, leftTime, isPause);
  }
}
