/*
 * Requests product data from the native billing plugin and keeps _requestedProducts as the lookup
 * list behind GetProductInfo. RequestProducts fills that list either from the configured billing
 * products or from caller-supplied ProductInfo items. When the plugin's request event arrives, the
 * list is reconciled with the store's answer, and Loaded records whether the request succeeded.
 * Dispose detaches the static event handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace PurchaseSystem.Providers
{
  public class VoxelBustersPurchaseProvider : IDisposable, IPurchaseProvider
  {
    /// <summary>
    /// Null until RequestProducts runs, so GetProductInfo must not be called before then.
    /// </summary>
    private List<ProductInfo> _requestedProducts;

    public readonly BoolProperty Loaded = new BoolProperty();
    public readonly BoolProperty Processing = new BoolProperty();

    public VoxelBustersPurchaseProvider()
    {
      Billing.DidFinishProductsRequestEvent += DidFinishProductsRequestEvent;
    }

    public event Action<string> Info;

    public event Action<string> ErrorOccured;

    IReadOnlyProperty<bool> IPurchaseProvider.Loaded
    {
      get
      {
        return Loaded;
      }
    }

    IReadOnlyProperty<bool> IPurchaseProvider.Processing
    {
      get
      {
        return Processing;
      }
    }

    public void Dispose()
    {
      Billing.DidFinishProductsRequestEvent -= DidFinishProductsRequestEvent;
    }

    public void RequestProducts(IEnumerable<ProductInfo> overrideProducts = null)
    {
      BillingProduct[] products;

      if (overrideProducts == null)
      {
        products = NPSettings.Billing.Products;
        _requestedProducts = products.Select(Convert).ToList();
      }
      else
      {
        // Each override becomes a billing product keyed by its alias name, with its alias id as
        // the Android platform id.
        products = overrideProducts.Select(p => BillingProduct.Create(p.CurrentAlias.Name, p.IsConsumable, Convert(p))).ToArray();
        _requestedProducts = new List<ProductInfo>(overrideProducts);
      }

      Log("VoxelBustersPurchaseProvider: Requesting products, Count = " + products.Length);
      NPBinding.Billing.RequestForBillingProducts(products);
    }

    public ProductInfo GetProductInfo(string productId)
    {
      // Matches on CurrentAlias.Id and returns null when no requested product has that id.
      return _requestedProducts.Find(p => p.CurrentAlias.Id == productId);
    }

    private void DidFinishProductsRequestEvent(BillingProduct[] regProductsList, string error)
    {
      // Success needs a non-empty product list and no error text; otherwise the list is left
      // unchanged and Loaded becomes false.
      bool ok = regProductsList != null && regProductsList.Length > 0 && string.IsNullOrEmpty(error);

      if (ok)
      {
        for (int i = 0; i < regProductsList.Length; ++i)
        {
          BillingProduct rp = regProductsList[i];
          if (_requestedProducts != null && rp != null)
          {
            ProductInfo info = _requestedProducts.Find(p => p.CurrentAlias.Id == rp.ProductIdentifier);

            // Store products that were not requested are added, so later lookups find them.
            if (info == null)
            {
              info = Convert(rp);
              _requestedProducts.Add(info);
            }

            info.SetStoreInfo(new ProductInfo.StoreInfo
            {
              LocalizedPrice = rp.LocalizedPrice,
            });
          }
        }

        if (_requestedProducts != null)
        {
          for (var i = 0; i < _requestedProducts.Count; ++i)
          {
            var info = _requestedProducts[i];

            // Requested products the store did not return are dropped. Decrementing i after
            // RemoveAt re-checks the element that shifted into that slot; for example, removing
            // index 1 of [A, B, C] makes C the next index 1.
            if (info != null && Array.FindIndex(regProductsList, bp => bp.ProductIdentifier == info.CurrentAlias.Id) < 0)
            {
              _requestedProducts.RemoveAt(i);
              --i;
            }
          }
        }
      }

      Loaded.Set(ok, false);

      if (!ok)
        LogError("Billing products request finished with error: " + error);
      else
        Log("Billing products request finished");
    }

    private void Log(string message)
    {
      Debug.Log(message);

      if (Info != null)
        Info(message);
    }

    private void LogError(string message)
    {
      Debug.LogError(message);

      if (ErrorOccured != null)
        ErrorOccured(message);
    }

    private ProductInfo Convert(BillingProduct bp)
    {
      // One alias serves as both Name and ReleaseName, so CurrentAlias resolves to the store id.
      var id = new ProductInfo.Alias { Name = bp.Name, Id = bp.ProductIdentifier };

      return new ProductInfo
      {
        Name = id,
        ReleaseName = id,
        IsConsumable = bp.IsConsumable,
        Description = bp.Description
      };
    }

    private VoxelBusters.NativePlugins.PlatformID[] Convert(ProductInfo product)
    {
      return new[] { VoxelBusters.NativePlugins.PlatformID.Android(product.CurrentAlias.Id) };
    }
  }
}
