using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

/// <summary>
/// A fixed number of slots; an empty slot holds null. Filling, emptying or refilling a slot notifies
/// a Replace of its old item (null when it was empty) by its new one (null when emptied).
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
        T oldItem = Items[index];
        if (oldItem == null && item == null)
        {
            return;
        }
        Items[index] = item;
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
    }

    public void Reset(int index)
    {
        Set(index, default(T));
    }

    public IEnumerable<T> EnumerateValues()
    {
        return Items.Where(item => item != null);
    }
}
