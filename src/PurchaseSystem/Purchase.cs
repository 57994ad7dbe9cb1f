/*
 * A Purchase carries a target and a count and reports its outcome through Resulted. Finish wraps
 * the state, reason and message in a PurchaseResult that points back at the Purchase, and every
 * subscriber, including the constructor's callback, receives it.
 */
using System;

namespace PurchaseSystem
{
  public class Purchase
  {
    public Purchase(IPurchasable target, int count, Action<PurchaseResult> callback)
    {
      Target = target;
      Count = count;
      Resulted += callback;
    }

    public event Action<PurchaseResult> Resulted;

    public IPurchasable Target { get; private set; }

    public int Count { get; private set; }

    public void Finish(PurchaseStates state)
    {
      // Shortcut for outcomes that have no reason or message.
      Finish(state, GameConstants.Purchase.PurchaseFailedReason.None, string.Empty);
    }

    public void Finish(PurchaseStates state, GameConstants.Purchase.PurchaseFailedReason errorCode, string errorMessage)
    {
      var res = new PurchaseResult(this, state, errorCode, errorMessage);
      
      if (Resulted != null)
        Resulted(res);
    }
  }

  public class PurchaseResult
  {
    public PurchaseResult(Purchase original, PurchaseStates state, GameConstants.Purchase.PurchaseFailedReason errorCode, string errorMessage)
    {
      Original = original;
      State = state;
      ErrorCode = errorCode;
      // Message carries error text or, for a restored purchase, an informational text.
      Message = errorMessage;
    }

    public Purchase Original { get; private set; }

    public PurchaseStates State { get; private set; }

    public GameConstants.Purchase.PurchaseFailedReason ErrorCode { get; private set; }

    public string Message { get; private set; }
  }
}
