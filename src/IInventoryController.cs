/*
 * The user's inventory: owned items as an observable collection, the buyable items and the item
 * type catalogue. Add takes a count that defaults to one, and RemoveAndUse returns an AppliedItem
 * for the given type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel.Extensions;
using InventorySystem.Models;

public interface IInventoryController
{
    IObservableReadonlyCollection<Item> OwnItems { get; }

    IEnumerable<BuyableItem> BuyableItems { get; }

    IInventoryTypesProvider ItemTypes { get; }

    void Add(ItemType itemData, int count = 1);

    AppliedItem RemoveAndUse(ItemType itemData);
}
