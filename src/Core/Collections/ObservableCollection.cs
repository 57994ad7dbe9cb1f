/*
 * Every mutation goes through Collection<T>'s protected hooks, which are overridden here to change
 * the backing list first and then raise one CollectionChanged event that describes the change.
 * Move bypasses those hooks and raises a single Move event. Find and the read-only interface read
 * the same backing list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel.Extensions;
using System.Collections.Specialized;

namespace System.Collections.ObjectModel
{
    /// <summary>
    /// The game's own observable list, which takes the place of the framework's one of the same
    /// name: it can also be seen as a read-only collection and searched with Find. Clear notifies
    /// a Reset; Dispose empties it.
    /// </summary>
    public class ObservableCollection<T> : Collection<T>, IObservableReadonlyCollection<T>, IDisposable
    {
        public ObservableCollection()
        {
        }

        public ObservableCollection(int capacity) : base(new List<T>(capacity))
        {
        }

        /// <summary>
        /// Copies the items into a new list, so later changes to the source do not show here, and
        /// no events are raised for them.
        /// </summary>
        public ObservableCollection(IEnumerable<T> items) : base(new List<T>(items))
        {
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public T Find(Predicate<T> match)
        {
            foreach (var item in Items)
            {
                if (match(item))
                {
                    return item;
                }
            }
            // With no match the result is default(T), which is null for reference types and looks
            // the same as a matching null item.
            return default(T);
        }

        public void Move(int oldIndex, int newIndex)
        {
            // Works on Items directly so that no Remove or Add events are raised; e.g. Move(0, 2)
            // on [a,b,c] gives [b,c,a] and one Move event for a.
            T item = Items[oldIndex];
            Items.RemoveAt(oldIndex);
            Items.Insert(newIndex, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex));
        }

        public void Dispose()
        {
            Clear();
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        protected override void SetItem(int index, T item)
        {
            // The old item is read before replacing so that the Replace event can carry both the
            // new and the old item.
            T oldItem = Items[index];
            base.SetItem(index, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
        }

        protected override void RemoveItem(int index)
        {
            T oldItem = Items[index];
            base.RemoveItem(index);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItem, index));
        }

        protected override void ClearItems()
        {
            // Reset carries no items, so handlers must re-read the whole collection.
            base.ClearItems();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }
    }
}
