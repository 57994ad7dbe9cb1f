/*
 * Exposes a window of another read-only list without copying it: the indexer and the enumerator
 * offset into the source on each access, so changes in the source show through.
 */
namespace System.Collections.Generic.Extensions
{
    /// <summary>
    /// A live view of the source's items from indexStart to indexEnd, both included.
    /// </summary>
    public class SubList<T> : IReadonlyList<T>
    {
        private readonly IReadonlyList<T> _source;
        private readonly int _indexStart;

        public SubList(IReadonlyList<T> source, int indexStart, int indexEnd)
        {
            _source = source;
            _indexStart = indexStart;
            IndexEnd = indexEnd;
        }

        public int IndexEnd { get; private set; }

        public int Count
        {
            // Both ends count: start 2 and end 4 give 3 items, and an end one below the start
            // gives 0.
            get { return IndexEnd - _indexStart + 1; }
        }

        public T this[int index]
        {
            get { return _source[_indexStart + index]; }
        }

        public T Find(Predicate<T> match)
        {
            foreach (var item in this)
            {
                if (match(item))
                {
                    return item;
                }
            }
            // No match returns default(T), which cannot be told apart from a matching item equal
            // to default.
            return default(T);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = _indexStart; i <= IndexEnd; i++)
            {
                yield return _source[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
