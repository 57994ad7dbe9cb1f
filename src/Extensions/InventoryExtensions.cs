using InventorySystem.Models;

namespace Extensions
{
    public static class InventoryExtensions
    {
        /// <summary>
        /// The owned stack of the type, or null when none is owned.
        /// </summary>
        public static Item GetItem(this IInventoryController inventory, ItemType type)
        {
            return inventory.OwnItems.Find(i => i.Type == type);
        }

        public static ItemType GetItemType(this IInventoryController inventory, string id)
        {
            return inventory.ItemTypes == null ? null : inventory.ItemTypes.ItemTypes.Find(t => t.Id == id);
        }
    }
}
