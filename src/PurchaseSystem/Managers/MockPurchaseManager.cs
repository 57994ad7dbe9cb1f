/*
 * Implements IPurchaseManager without any store: Make finishes every purchase as successful at
 * once, IsPurchased is always false, and restore never calls back.
 */
using System;

namespace PurchaseSystem.Managers
{
  public class MockPurchaseManager : IPurchaseManager
  {
    void IPurchaseManager.RestoreCompletedPurchases(Action<string[]> restoreCallback) { }

    public bool IsPurchased(string productId)
    {
      return false;
    }

    public void Make(Purchase purchase)
    {
      purchase.Finish(PurchaseStates.Success);
    }
  }
}
