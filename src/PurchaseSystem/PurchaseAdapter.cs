/*
 * Wraps one purchase manager and an optional product provider behind a single object. Calls are
 * forwarded when those are present, and the product ids of purchases that started but have not yet
 * produced a result are tracked. That set is loaded from and saved to PurchasesState, so ids left
 * pending can later be matched against locally restored consumables. The hard-currency factory
 * pairs the native billing manager and provider; the soft-currency factory uses a wallet-backed
 * manager without a provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Serialization;
using PurchaseSystem.Managers;
using PurchaseSystem.Providers;
using QuestsSystem;
using UnityEngine;

namespace PurchaseSystem
{
  public class PurchasesState
  {
    public List<string> NonFinishedPurchaseIDs;
  }

  public class PurchaseAdapter : IDisposable, IDeInitializable, IPurchaseManager, IPurchaseProvider, IController<PurchasesState>, IStateOwner<PurchasesState>
  {
    private readonly IReadOnlyProperty<bool> _loaded;

    private readonly IReadOnlyProperty<bool> _processing;

    /// <summary>
    /// Created by InitImpl. Make and TryRestorePendingConsumablePurchases need it, so the
    /// soft-currency adapter must be initialised through IController.Init first.
    /// </summary>
    private HashSet<string> _nonFinishedPurchases;

    private ConsumableLocalRestorer _restorer;

    private PurchaseAdapter(IPurchaseManager manager, IPurchaseProvider provider)
    {
      Manager = manager;
      Provider = provider;

      if (provider == null)
      {
        // Without a provider, Loaded and Processing are fresh standalone properties.
        _loaded = new BoolProperty();
        _processing = new BoolProperty();
      }
      else
      {
        _loaded = new WrapperProperty<bool>(provider.Loaded);
        _processing = new WrapperProperty<bool>(provider.Processing);
      }
      _restorer = new ConsumableLocalRestorer();
    }

    void IController<PurchasesState>.Init(PurchasesState state)
    {
      InitImpl(state);
    }

    bool IPurchaseManager.IsPurchased(string productId)
    {
      if (Manager == null || string.IsNullOrEmpty(productId))
        return false;

      return Manager.IsPurchased(productId);
    }

    void IPurchaseManager.Make(Purchase purchase)
    {
      if (Manager == null || purchase == null)
        return;

      // Tracking starts before Make because Make can call Finish synchronously, for example when
      // the store is not loaded; the result handler then removes the id that was just added.
      OnPurchaseStarted(purchase);
      Manager.Make(purchase);
    }

    void IPurchaseManager.RestoreCompletedPurchases(Action<string[]> restoreCallback)
    {
      if (Manager != null)
        Manager.RestoreCompletedPurchases(restoreCallback);
    }

    IReadOnlyProperty<bool> IPurchaseProvider.Loaded
    {
      get
      {
        return _loaded;
      }
    }

    IReadOnlyProperty<bool> IPurchaseProvider.Processing
    {
      get
      {
        return _processing;
      }
    }

    ProductInfo IPurchaseProvider.GetProductInfo(string productId)
    {
      return Provider != null ? Provider.GetProductInfo(productId) : null;
    }

    void IPurchaseProvider.RequestProducts(IEnumerable<ProductInfo> products)
    {
      if (Provider != null)
        Provider.RequestProducts(products);
    }

    private IPurchaseManager Manager { get; set; }

    private IPurchaseProvider Provider { get; set; }

    public void DeInit()
    {
    }

    private void InitImpl(PurchasesState state)
    {
      // A null state or null list starts an empty set; duplicate ids collapse into one.
      var hs = state == null || state.NonFinishedPurchaseIDs == null ? new List<string>() : state.NonFinishedPurchaseIDs;
      _nonFinishedPurchases = new HashSet<string>(hs);
    }

    public PurchasesState GetState()
    {
      var ids = _nonFinishedPurchases ?? new HashSet<string>();
      // Returns a copy, so later changes to the set do not alter the saved list.
      return new PurchasesState { NonFinishedPurchaseIDs = new List<string>(ids) };
    }

    public IList<string> TryRestorePendingConsumablePurchases()
    {
      // Keeps only the pending ids the restorer reports, then resets the restorer. For example,
      // pending {A, B} with restored {B, C} returns [B].
      _nonFinishedPurchases.IntersectWith(_restorer.RestoredProductsList);
      _restorer.Reset();
      return _nonFinishedPurchases.ToList();
    }

    private void OnPurchaseStarted(Purchase purchase)
    {
      purchase.Resulted += OnPurchaseResulted;
      _nonFinishedPurchases.Add(purchase.Target.ProductId);
    }

    private void OnPurchaseResulted(PurchaseResult res)
    {
      // Unsubscribes so that a repeated Finish on the same purchase does not run this handler
      // again.
      res.Original.Resulted -= OnPurchaseResulted;
      _nonFinishedPurchases.Remove(res.Original.Target.ProductId);
    }

    /// <summary>
    /// Disposing the native manager and provider detaches their billing event handlers.
    /// </summary>
    public void Dispose()
    {
      (Manager as IDisposable)?.Dispose();
      (Provider as IDisposable)?.Dispose();
    }

    public static PurchaseAdapter CreateHardCurrencyAdapter(PurchasesState state)
    {
      IPurchaseProvider provider = null;

      IPurchaseManager manager = VoxelBustersPurchaseManager.Create(out provider, LogError, LogInfo);

      var res = new PurchaseAdapter(manager, provider);
      res.InitImpl(state);

      return res;
    }

    public static PurchaseAdapter CreateSoftCurrencyAdapter(IWallet wallet)
    {
      return new PurchaseAdapter(new SoftCurrencyPurchaseManager(wallet), null);
    }

    private static void LogInfo(string message)
    {
      Debug.Log(message);
    }

    private static void LogError(string message)
    {
      Debug.LogError(message);
    }
  }
}
