using System.Collections.Generic;

namespace PathfindingSystem.DataStructures
{
    /// <summary>
    /// An indexed sequence that can also be walked with foreach.
    /// </summary>
    public interface IIterable<T> : IIndexable<T>, IEnumerable<T>
    {
    }
}
