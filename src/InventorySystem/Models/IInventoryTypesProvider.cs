/*
 * Lists the inventory's item types.
 */
using System.Collections.Generic.Extensions;

namespace InventorySystem.Models
{
    public interface IInventoryTypesProvider
    {
        IReadonlyList<ItemType> ItemTypes { get; }
    }
}
