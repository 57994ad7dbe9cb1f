/*
 * Convenience extensions over purchase types: price totals, ownership checks by target,
 * MakePurchase overloads that wrap a target or a bare product id in a new Purchase, and a default
 * handler for failed results.
 */
using QuestsSystem;

namespace PurchaseSystem
{
  public static class PurchaseSystemExtensions
  {
    public static float GetTotalPrice(this Purchase purchase)
    {
      var priced = purchase.Target as IPricePurchasable;

      // Targets without a price give NaN rather than zero; a priced target with price 2.5 and
      // Count 4 gives 10.
      if (priced == null)
        return float.NaN;

      return priced.Price * purchase.Count;
    }

    public static bool IsPurchased(this IPurchaseManager manager, IPurchasable target)
    {
      return manager.IsPurchased(target.ProductId);
    }

    public static void MakePurchase(this IPurchaseManager manager, IPurchasable target, int count, System.Action<PurchaseResult> result)
    {
      var purchase = new Purchase(target, count, result);
      manager.Make(purchase);
    }

    public static void MakePurchase(this IPurchaseManager manager, IPurchasable target, System.Action<PurchaseResult> result)
    {
      var purchase = new Purchase(target, 1, result);
      manager.Make(purchase);
    }

    public static void MakePurchase(this IPurchaseManager manager, string productId, System.Action<PurchaseResult> result)
    {
      // A bare id is wrapped in a PurchasableMock and bought with count 1.
      MakePurchase(manager, new PurchasableMock(productId), result);
    }

    public static void DefaultHandle(this PurchaseResult result, object sender)
    {
      // Every Failed result posts the same notification, with its ErrorCode under
      // PurchaseFailedReasonKey; other states are ignored.
      if (result.State == PurchaseStates.Failed)
      {
        var tableData = new System.Collections.Hashtable();
        tableData.Add("PurchaseFailedReasonKey", result.ErrorCode);
        var notification = new NotificationScripts.Notification(sender, tableData);
        NotificationScripts.NotificationCenter.Instance.PostNotification("SoftCurrencyNotEnoughNotification", notification);
      }
    }

    public class PurchasableMock : IPurchasable
    {
      public PurchasableMock(string productId)
      {
        ProductId = productId;
      }

      public string ProductId { get; private set; }
    }
  }
}
