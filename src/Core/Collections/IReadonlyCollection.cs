/*
 * A covariant enumerable sequence that also reports its element count.
 */
namespace System.Collections.Generic.Extensions
{
    public interface IReadonlyCollection<out T> : IEnumerable<T>
    {
        int Count { get; }
    }
}
