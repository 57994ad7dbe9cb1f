/*
 * An item with an observable count that can be raised or lowered.
 */
namespace InventorySystem.Models
{
    public interface ICountableItem
    {
        IReadOnlyProperty<int> Count { get; }

        void Add(int addCount);

        void Remove(int removeCount);
    }
}
