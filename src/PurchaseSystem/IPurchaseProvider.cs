/*
 * Exposes loaded and processing flags as read-only properties, looks up product info by id and
 * requests products.
 */
using System.Collections.Generic;

namespace PurchaseSystem
{
    public interface IPurchaseProvider
    {
        IReadOnlyProperty<bool> Loaded { get; }

        IReadOnlyProperty<bool> Processing { get; }

        ProductInfo GetProductInfo(string productId);

        void RequestProducts(IEnumerable<ProductInfo> products);
    }
}
