/*
 * A priority queue of items with integer priorities, built on the heap base class, which stores
 * QueueItem wrappers ordered by one of two comparers. Enqueue wraps an item with its priority, and
 * Dequeue unwraps the wrapper the heap removes, dropping the priority.
 */
using System.Collections.Generic;

namespace PathfindingSystem.DataStuctures
{
    public class PriorityQueue<T> : BinaryHeapBase<PriorityQueue<T>.QueueItem>
    {
        /// <summary>
        /// QueueType.Min passes the comparer that reverses priority order; any other QueueType
        /// passes the ascending comparer.
        /// </summary>
        public PriorityQueue(int capacity, QueueType type)
            : base(capacity, type == QueueType.Min ? ItemComparerMin.instance : ItemComparerMax.instance)
        {
        }

        public void Enqueue(T item, int priority)
        {
            AddInternal(new QueueItem(item, priority));
        }
        public T Dequeue()
        {
            return RemoveInternal().item;
        }

        public class QueueItem
        {
            private T _item;
            private int _priority;

            public QueueItem(T item, int priority)
            {
                _item = item;
                _priority = priority;
            }

            public T item { get { return _item; } }
            public int priority { get { return _priority; } }
        }
        
        private class ItemComparerMax : IComparer<QueueItem>
        {
            public static readonly IComparer<QueueItem> instance = new ItemComparerMax();

            public int Compare(QueueItem x, QueueItem y)
            {
                return x.priority.CompareTo(y.priority);
            }
        }

        private class ItemComparerMin : IComparer<QueueItem>
        {
            public static readonly IComparer<QueueItem> instance = new ItemComparerMin();
            
            /// <summary>
            /// The arguments are swapped relative to ItemComparerMax, so priority 3 against 5
            /// compares as greater instead of less.
            /// </summary>
            public int Compare(QueueItem x, QueueItem y)
            {
                return y.priority.CompareTo(x.priority);
            }
        }

    }
}
