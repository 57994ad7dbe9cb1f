using System.Collections.Generic;

namespace PathfindingSystem.DataStructures
{
    /// <summary>
    /// A sequence that sorts itself in place.
    /// </summary>
    public interface ISortable<T>
    {
        void Sort(IComparer<T> comparer);
    }
}
