/*
 * A growable array that keeps its items in the first Count slots of a backing array, and bounds
 * enumeration, sorting and removal by that count. It can start empty with a given capacity, or as
 * a copy of an array, an indexable source or any sequence. The copies start full, so the first Add
 * doubles the capacity. Add doubles the backing array when it is full, AddRange grows it exactly
 * to fit, and RemoveAt shifts later items left so their order is kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PlayFab.Json;
using UnityEngine;

namespace PathfindingSystem.DataStructures
{
    public class DynamicArray<T> : IIterable<T>, ISortable<T> 
    {
        /// <summary>
        /// _items.Length always equals _capacity, and the slots from _used onward hold default(T).
        /// </summary>
        private T[] _items;
        private int _capacity;
        private int _used;

        /// <summary>
        /// Starts with no items. A capacity of 0 is allowed, because Add grows it to 2 through
        /// Math.Max.
        /// </summary>
        internal DynamicArray(int capacity)
        {
            _items = new T[capacity];
            _capacity = capacity;
        }

        internal DynamicArray(T[] source)
        {
            _used = _capacity = source.Length;
            _items = new T[_capacity];
            Array.Copy(source, _items, _capacity);
        }

        internal DynamicArray(IIndexable<T> source)
        {
            _used = _capacity = source.Count;
            _items = new T[_capacity];
            for (int i = 0; i < _capacity; i++)
                _items[i] = source[i];
        }

        internal DynamicArray(IEnumerable<T> source)
        {
            _items = source.ToArray();
            _used = _capacity = _items.Length;
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            // Count is read once, so items added during enumeration are not yielded.
            int endIndex = Count;
            for (int i = 0; i < endIndex; i++)
                yield return _items[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            int endIndex = Count;
            for (int i = 0; i < endIndex; i++)
                yield return _items[i];
        }

        public int Count { get { return _used; } }

        public T this[int idx] { get {  return _items[idx]; }}

        internal void Add(T item)
        {
            if (_used == _capacity)
            {
                // Doubles the capacity: 0 becomes 2 and 3 becomes 6.
                int cap = Math.Max(_capacity, 1);
                Resize(cap*2);
            }
            _items[_used++] = item;
        }

        internal void AddRange(IIndexable<T> items)
        {
            // Grows to exactly the needed size rather than doubling: 5 used plus 4 new gives
            // capacity 9.
            int newCapacity = items.Count + _used;
            if(_capacity < newCapacity)
                Resize(newCapacity);
            for (int i = 0; i < items.Count; i++)
                _items[_used++] = items[i];
        }

        internal void Remove(T item)
        {
            for (int i = 0; i < _used; i++)
            {
                // Removes only the first item that matches by Equals, and skips null slots.
                if (_items[i] != null && _items[i].Equals(item))
                {
                    RemoveAt(i);
                    break;
                }
            }
        }

        internal bool Contains(T item)
        {
            for (int i = 0; i < _used; i++)
            {
                // Unlike Remove, this matches by reference identity, not by Equals.
                if (ReferenceEquals(item, _items[i]))
                    return true;
            }
            return false;
        }

        public void Sort()
        {
            // Only the used range is sorted, so the default slots past Count stay at the end.
            Array.Sort(_items, 0, _used);
        }

        public void Sort(IComparer<T> comparer)
        {
            Array.Sort(_items, 0, _used, comparer);
        }

        public void Sort(int index, int length)
        {
            // Sorts the given range as it is, without limiting it to Count.
            Array.Sort(_items, index, length);
        }

        public void Sort(int index, int length, IComparer<T> comparer)
        {
            // Clips the range so it ends at Count: index 2 and length 10 with 6 used sorts 4
            // items.
            if (index + length >= _used)
                length = _used - index;
            Array.Sort(_items, index, length, comparer);
        }

        internal void RemoveAt(int index)
        {
            // Shifts later items one slot left, then clears the freed last slot so it keeps no
            // stale reference.
            for (int i = index; i < _used - 1; i++)
                _items[i] = _items[i + 1];
            _items[_used - 1] = default(T);
            _used--;
        }

        internal void Clear()
        {
            Array.Clear(_items, 0, _used);
            _used = 0;
        }

        private void Resize(int newCapacity)
        {
            _capacity = newCapacity;
            var newItems = new T[_capacity];
            // Copies the whole old backing array, including the cleared slots past Count.
            Array.Copy(_items, 0, newItems, 0, _items.Length);
            _items = newItems;
        }
    }
}
