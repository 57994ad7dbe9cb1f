/*
 * Linear searches over read-only sequences using the type's default equality, so a null item
 * matches a null element and overridden Equals methods apply.
 */
using System.Collections.Generic;
using System.Collections.Generic.Extensions;

public static class ReadonlyListExtensions
{
    public static bool Contains<T>(this IReadonlyCollection<T> collection, T item)
    {
        var comparer = EqualityComparer<T>.Default;
        foreach (var element in collection)
        {
            if (comparer.Equals(element, item))
            {
                return true;
            }
        }
        return false;
    }

    public static int IndexOf<T>(this IReadonlyList<T> list, T item)
    {
        var comparer = EqualityComparer<T>.Default;
        // Scans from index 0 and returns the first match, so duplicates report their lowest index;
        // -1 means no element matched.
        for (int i = 0; i < list.Count; i++)
        {
            if (comparer.Equals(list[i], item))
            {
                return i;
            }
        }
        return -1;
    }
}
