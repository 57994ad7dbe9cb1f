/*
 * Buys a buyable inventory item.
 */
namespace InventorySystem.Models
{
    public interface IItemBuyer
    {
        void Buy(BuyableItem item);
    }
}
