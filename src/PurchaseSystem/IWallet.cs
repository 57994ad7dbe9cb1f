/*
 * A float currency balance with adding, buying priced products and subtracting that reports
 * success.
 */
namespace PurchaseSystem
{
    public interface IWallet
    {
        IReadOnlyProperty<float> Currency { get; }

        void Add(float value);

        bool Buy(IPricePurchasable product, int count = 1);

        bool TrySubtract(float value);
    }
}
