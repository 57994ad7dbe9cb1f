// Stand-in for VoxelBusters billing: no store is reached. Product requests answer with the products asked for, unpriced; purchases fail unless a test has set the product paid; restore finds nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace VoxelBusters.NativePlugins
{
    public class Billing
    {
        private readonly HashSet<string> _paidByTest = new HashSet<string>();
        private readonly HashSet<string> _purchased = new HashSet<string>();

        public static event Action<BillingProduct[], string> DidFinishProductsRequestEvent;

        public static event Action<BillingTransaction[], string> DidReceiveTransactionInfoEvent;

        public void RequestForBillingProducts(BillingProduct[] products)
        {
            DidFinishProductsRequestEvent?.Invoke(products.ToArray(), null);
        }

        public bool IsProductPurchased(string productId)
        {
            return _purchased.Contains(productId);
        }

        public void BuyProduct(string productId)
        {
            var transaction = new BillingTransaction { ProductIdentifier = productId, VerificationState = eBillingTransactionVerificationState.SUCCESS };
            if (_paidByTest.Remove(productId))
            {
                _purchased.Add(productId);
                transaction.TransactionState = eBillingTransactionState.PURCHASED;
            }
            else
            {
                transaction.TransactionState = eBillingTransactionState.FAILED;
                transaction.Error = "Store unreachable";
            }
            // The transaction event is raised before BuyProduct returns; with the real plugin the
            // result arrives later, once the store has answered.
            DidReceiveTransactionInfoEvent?.Invoke(new[] { transaction }, null);
        }

        public void RestoreCompletedTransactions()
        {
            DidReceiveTransactionInfoEvent?.Invoke(new BillingTransaction[0], null);
        }

        /// <summary>
        /// For tests only: the next BuyProduct of this product succeeds as paid. Nothing else calls it.
        /// </summary>
        public void TestOnlySetPaid(string productId)
        {
            _paidByTest.Add(productId);
        }
    }

    public class BillingProduct
    {
        public string ProductIdentifier { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string LocalizedPrice { get; private set; }
        public bool IsConsumable { get; private set; }

        public static BillingProduct Create(string name, bool isConsumable, params PlatformID[] platformIds)
        {
            return new BillingProduct { Name = name, IsConsumable = isConsumable, ProductIdentifier = platformIds.First().Value };
        }
    }

    public class PlatformID
    {
        public string Value { get; private set; }

        public static PlatformID Android(string productId)
        {
            return new PlatformID { Value = productId };
        }
    }

    public class BillingTransaction
    {
        public string ProductIdentifier { get; internal set; }
        public eBillingTransactionState TransactionState { get; internal set; }
        public eBillingTransactionVerificationState VerificationState { get; internal set; }
        public string Error { get; internal set; }
    }

    public enum eBillingTransactionState
    {
        PURCHASED,
        RESTORED,
        CANCELLED,
        FAILED
    }

    public enum eBillingTransactionVerificationState
    {
        SUCCESS
    }

    public static class NPSettings
    {
        public static BillingSettings Billing { get; } = new BillingSettings();
    }

    public class BillingSettings
    {
        public BillingProduct[] Products = new BillingProduct[0];
    }
}
