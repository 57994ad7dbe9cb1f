/*
 * A purchasable that also has a float price, as IWallet.Buy takes.
 */
namespace PurchaseSystem
{
    public interface IPricePurchasable : IPurchasable
    {
        float Price { get; }
    }
}
