/*
 * Adds indexed read access and a first-match search to the read-only collection.
 */
namespace System.Collections.Generic.Extensions
{
    public interface IReadonlyList<out T> : IReadonlyCollection<T>
    {
        T this[int index] { get; }

        T Find(Predicate<T> match);
    }
}
