/*
 * Subclasses add and remove only through AddInternal and RemoveInternal, which keep the items in a
 * list laid out as a tree: the item at index i has children at 2i+1 and 2i+2. Adding appends at
 * the end and swaps the item upward while it ranks above its parent. Removing takes the root,
 * moves the last item into its place and swaps it downward with its higher-ranked child until
 * neither child ranks above it. Both steps take time logarithmic in count.
 */
using System.Collections.Generic;

namespace PathfindingSystem.DataStuctures
{
    /// <summary>
    /// Array-backed binary heap: the item that the comparer ranks greatest sits on top and leaves
    /// first.
    /// </summary>
    public abstract class BinaryHeapBase<T>
    {
        private readonly IComparer<T> _comparer;
        private readonly List<T> _items;

        protected BinaryHeapBase(int capacity, IComparer<T> comparer)
        {
            _items = new List<T>(capacity);
            _comparer = comparer;
        }

        public int count
        {
            get { return _items.Count; }
        }

        public void Clear()
        {
            _items.Clear();
        }

        protected void AddInternal(T item)
        {
            _items.Add(item);
            int index = _items.Count - 1;
            while (index > 0)
            {
                // Example: indexes 5 and 6 both have parent (5-1)/2 = (6-1)/2 = 2.
                int parent = (index - 1) / 2;
                // A tie stops the climb, so an equal item never rises above an item already in
                // place.
                if (_comparer.Compare(_items[index], _items[parent]) <= 0)
                {
                    break;
                }

                Swap(index, parent);
                index = parent;
            }
        }

        protected T RemoveInternal()
        {
            // The heap must not be empty: reading _items[0] from an empty list throws.
            T top = _items[0];
            int last = _items.Count - 1;
            // With one item, last is 0: the root is copied onto itself and then removed, and the
            // loop below ends at once on the empty list.
            _items[0] = _items[last];
            _items.RemoveAt(last);

            int index = 0;
            while (true)
            {
                // Example: the children of index 2 are at 5 and 6; either may lie past the end.
                int left = index * 2 + 1;
                int right = left + 1;
                int largest = index;
                if (left < _items.Count && _comparer.Compare(_items[left], _items[largest]) > 0)
                {
                    largest = left;
                }

                if (right < _items.Count && _comparer.Compare(_items[right], _items[largest]) > 0)
                {
                    largest = right;
                }

                // Neither child ranks above the moved item, so the heap order holds again.
                if (largest == index)
                {
                    break;
                }

                Swap(index, largest);
                index = largest;
            }

            return top;
        }

        private void Swap(int a, int b)
        {
            T item = _items[a];
            _items[a] = _items[b];
            _items[b] = item;
        }
    }
}
