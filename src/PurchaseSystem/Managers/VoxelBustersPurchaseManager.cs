/*
 * Drives store transactions through the native billing plugin. Make either settles a purchase at
 * once (store not loaded, or a non-consumable already owned) or records it in _runningPurchases
 * and asks the plugin to buy. The static transaction event later settles recorded purchases by
 * product id. Restored product ids from that same event are passed to the callbacks registered
 * through RestoreCompletedPurchases. The provider supplies load state and consumable flags, and
 * Dispose must be called to detach the static event handler.
 */
using System;
using System.Collections.Generic;
using PurchaseSystem.Providers;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace PurchaseSystem.Managers
{
  public class VoxelBustersPurchaseManager : IDisposable, IPurchaseManager
  {
    /// <summary>
    /// Purchases awaiting a transaction result, at most one per product id, matched by
    /// Target.ProductId.
    /// </summary>
    private readonly List<Purchase> _runningPurchases = new List<Purchase>();

    public readonly IPurchaseProvider Provider;
    public event Action<string> ErrorOccured;

    public VoxelBustersPurchaseManager(IPurchaseProvider provider)
    {
      if (provider == null)
        throw new ArgumentNullException(nameof(provider));

      Provider = provider;

      Billing.DidReceiveTransactionInfoEvent += DidReceiveTransactionInfoEvent;
    }

    private event Action<string[]> RestoreCompleted;

    /// <summary>
    /// Builds the provider and manager together. onError is forwarded to both error events and
    /// onInfo to provider messages; the provider is handed back through the out parameter.
    /// </summary>
    public static VoxelBustersPurchaseManager Create(out IPurchaseProvider provider, Action<string> onError, Action<string> onInfo)
    {
      var providerImpl = new VoxelBustersPurchaseProvider();
      providerImpl.ErrorOccured += onError;
      providerImpl.Info += onInfo;

      var managerImpl = new VoxelBustersPurchaseManager(providerImpl);
      managerImpl.ErrorOccured += onError;

      provider = providerImpl;

      return managerImpl;
    }

    public void Dispose()
    {
      Billing.DidReceiveTransactionInfoEvent -= DidReceiveTransactionInfoEvent;
    }

    public bool IsPurchased(string productId)
    {
      // Ownership is reported as false until the provider's product request has succeeded.
      if (!Provider.Loaded.Value)
        return false;

      return NPBinding.Billing.IsProductPurchased(productId) && !Provider.GetProductInfo(productId).IsConsumable;
    }

    public void Make(Purchase purchase)
    {
      if (!Provider.Loaded.Value)
      {
        purchase.Finish(PurchaseStates.Failed, GameConstants.Purchase.PurchaseFailedReason.StoreNotLoaded, string.Empty);
        return;
      }
      string productId = purchase.Target.ProductId;
      // A non-consumable that is already owned is settled as Success with a restore message
      // instead of being bought again.
      if (NPBinding.Billing.IsProductPurchased(productId) && !Provider.GetProductInfo(productId).IsConsumable)
      {
        purchase.Finish(PurchaseStates.Success, GameConstants.Purchase.PurchaseFailedReason.None, "You've successfully restored your purchase!");
        return;
      }

      // Do not add multiple waiting requests
      if (FindPurchase(purchase.Target.ProductId) == null)
        _runningPurchases.Add(purchase);

      // BuyProduct is still called when a purchase for the same id is already tracked; only the
      // first tracked Purchase receives the result.
      NPBinding.Billing.BuyProduct(purchase.Target.ProductId);
    }

    public void RestoreCompletedPurchases(Action<string[]> restoreCallback)
    {
      // Callbacks accumulate on the event and are not removed here, so each registered one is
      // called on every later restore result.
      RestoreCompleted += restoreCallback;
      NPBinding.Billing.RestoreCompletedTransactions();
    }

    private void DidReceiveTransactionInfoEvent(BillingTransaction[] finishedTransactions, string error)
    {
      // A null or empty transaction list fails every tracked purchase with StoreNotLoaded and the
      // plugin's error text, then reports an empty restore list.
      if (finishedTransactions == null || finishedTransactions.Length == 0)
      {
        Debug.Log("[VoxelBustersPurchaseManager]: Empty response!");

        foreach (var purchase in _runningPurchases)
        {
          if (purchase != null)
          {
            purchase.Finish(PurchaseStates.Failed, GameConstants.Purchase.PurchaseFailedReason.StoreNotLoaded, error);
          }
        }
        if (RestoreCompleted != null)
          RestoreCompleted(new string[0]);

        return;
      }

      Debug.Log("[VoxelBustersPurchaseManager]: Response received!");

      List<string> readyForRestoreProducts = new List<string>();

      foreach (var p in finishedTransactions)
      {
        eBillingTransactionVerificationState verificationState = p.VerificationState;
        // A failed verification settles the matching purchase as Failed, whatever its transaction
        // state.
        if (verificationState != eBillingTransactionVerificationState.SUCCESS)
        {
          var purchase = FindPurchase(p.ProductIdentifier);

          if (purchase != null)
            purchase.Finish(PurchaseStates.Failed, GameConstants.Purchase.PurchaseFailedReason.None, "Transaction verification failed.");
        }
        else
        {
          switch (p.TransactionState)
          {
            case eBillingTransactionState.PURCHASED:
            {
              var purchase = FindPurchase(p.ProductIdentifier);

              if (purchase != null)
              {
                purchase.Finish(PurchaseStates.Success, GameConstants.Purchase.PurchaseFailedReason.None, string.Empty);
                _runningPurchases.Remove(purchase);
              }
            }

              break;
            case eBillingTransactionState.RESTORED:
              // Restored ids are collected so the restore callbacks fire once per event. For
              // example, transactions A RESTORED, B PURCHASED, C RESTORED settle B's purchase as
              // Success and pass [A, C].
              readyForRestoreProducts.Add(p.ProductIdentifier);
              break;
            case eBillingTransactionState.CANCELLED:
            {
              var purchase = FindPurchase(p.ProductIdentifier);

              if (purchase != null)
              {
                purchase.Finish(PurchaseStates.Canceled, GameConstants.Purchase.PurchaseFailedReason.None, string.Empty);
                _runningPurchases.Remove(purchase);
              }
            }

              break;
            case eBillingTransactionState.FAILED:
              // Failures are also reported through ErrorOccured, which Create wires to the
              // caller's onError.
              LogError("Transaction failed with error, code: " + p.Error);

              var purchase1 = FindPurchase(p.ProductIdentifier);

              if (purchase1 != null)
              {
                purchase1.Finish(PurchaseStates.Failed, GameConstants.Purchase.PurchaseFailedReason.None, p.Error);
                _runningPurchases.Remove(purchase1);
              }

              break;
          }
        }
      }

      // Restore callbacks run only when this event carried restored ids.
      if (readyForRestoreProducts.Count > 0)
      {
        if (RestoreCompleted != null)
          RestoreCompleted(readyForRestoreProducts.ToArray());

        readyForRestoreProducts.Clear();
      }
    }

    private void LogError(string error)
    {
      if (ErrorOccured != null)
        ErrorOccured(error);
    }

    /// <summary>
    /// Scans the list in order and returns the first purchase with the given product id, or null if
    /// there is none.
    /// </summary>
    private Purchase FindPurchase(string productID)
    {
      foreach (var intent in _runningPurchases)
      {
        if (intent.Target.ProductId == productID)
          return intent;
      }

      return null;
    }
  }
}
