/*
 * Checks ownership by product id, makes purchases and restores completed ones through a callback.
 */
using System;

namespace PurchaseSystem
{
    public interface IPurchaseManager
    {
        bool IsPurchased(string productId);

        void Make(Purchase purchase);

        void RestoreCompletedPurchases(Action<string[]> restoreCallback);
    }
}
