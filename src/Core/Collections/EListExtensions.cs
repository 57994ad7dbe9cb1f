/*
 * Copies any sequence into a new EList in enumeration order.
 */
namespace System.Collections.Generic.Extensions
{
    public static class EListExtensions
    {
        public static EList<T> ToEList<T>(this IEnumerable<T> items)
        {
            return new EList<T>(items);
        }
    }
}
