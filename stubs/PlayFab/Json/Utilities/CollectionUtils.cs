// Stand-in for PlayFab.Json.Utilities: the list helper the game calls.
using System.Collections.Generic;

namespace PlayFab.Json.Utilities
{
    public static class CollectionUtils
    {
        public static bool AddRangeDistinct<T>(this IList<T> list, IEnumerable<T> values)
        {
            var allAdded = true;
            foreach (var value in values)
            {
                if (list.Contains(value))
                {
                    allAdded = false;
                }
                else
                {
                    list.Add(value);
                }
            }
            return allAdded;
        }
    }
}
