/*
 * Anything purchasable, known only by its product id string.
 */
namespace PurchaseSystem
{
    public interface IPurchasable
    {
        string ProductId { get; }
    }
}
