/*
 * Holds one applied item, can check an item type for assignment, and sets the applied item.
 */
using InventorySystem.Models;

public interface IItemOwner
{
    AppliedItem Item { get; }

    bool CanAssignItem(ItemType item);

    void SetItem(AppliedItem item);
}
