/*
 * Pays for purchases from the wallet given to the constructor. Make reads the purchase's total
 * price, then finishes it with success or with a failure reason. Restore never calls back and
 * IsPurchased is always false, so nothing bought here reads as owned.
 */
using UnityEngine;
using System;

namespace PurchaseSystem.Managers
{
  public class SoftCurrencyPurchaseManager : IPurchaseManager
  {
    private readonly IWallet _wallet;

    public SoftCurrencyPurchaseManager(IWallet wallet)
    {
      // Rejecting null here means Make can use _wallet without a check.
      if (wallet == null)
      {
        throw new ArgumentNullException("wallet");
      }

      _wallet = wallet;
    }

    void IPurchaseManager.RestoreCompletedPurchases(Action<string[]> restoreCallback) { }

    public bool IsPurchased(string productId)
    {
      return false;
    }

    public void Make(Purchase purchase)
    {
      float price = purchase.GetTotalPrice();

      // A NaN total is reported as a missing item, and the wallet is not touched.
      if (float.IsNaN(price))
      {
        purchase.Finish(PurchaseStates.Failed, GameConstants.Purchase.PurchaseFailedReason.ItemNotFound, string.Empty);

        return;
      }
      else if (_wallet.TrySubtract(price))
      {
        purchase.Finish(PurchaseStates.Success);
      }
      else
      {
        purchase.Finish(PurchaseStates.Failed, GameConstants.Purchase.PurchaseFailedReason.InsuficientSoftCurrency, string.Empty);
      }
    }
  }
}
