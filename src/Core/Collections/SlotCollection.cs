using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

/// <summary>
/// A fixed number of slots; an empty slot holds null. Filling a slot notifies an Add and emptying
/// it a Remove, so replacing an item notifies both.
/// </summary>
public class SlotCollection<T> : ObservableCollection<T>, IReadonlySlotCollection<T>
{
    public SlotCollection(int count) : base(count)
    {
        for (int i = 0; i < count; i++)
        {
            Items.Add(default(T));
        }
    }

    public void Set(int index, T item)
    {
        Reset(index);
        if (item == null)
        {
            return;
        }
        Items[index] = item;
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
    }

    public void Reset(int index)
    {
        T oldItem = Items[index];
        if (oldItem == null)
        {
            return;
        }
        Items[index] = default(T);
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItem, index));
    }

    public IEnumerable<T> EnumerateValues()
    {
        return Items.Where(item => item != null);
    }
}
