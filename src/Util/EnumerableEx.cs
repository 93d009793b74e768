/*
 * LINQ helpers that compare sequences by content and hash them to match, so two sequences equal
 * under SequenceEqual get equal hash codes.
 */
using System.Collections.Generic;
using System.Linq;

namespace Util
{
    public static class EnumerableEx
    {
        /// <summary>
        /// Element-wise equality; two nulls are equal.
        /// </summary>
        public static bool EnumerableEquals<T>(this IEnumerable<T> a, IEnumerable<T> b)
        {
            // One null and one non-null sequence give false.
            if (a == null || b == null) return a == null && b == null;
            return a.SequenceEqual(b);
        }

        public static int EnumerableHashCode<T>(this IEnumerable<T> items)
        {
            // A null sequence hashes to 0, unlike an empty one, which gives 17.
            if (items == null) return 0;
            unchecked
            {
                // Starts at 17 and folds hash * 31 + item hash, wrapping on overflow inside
                // unchecked. Null items count as 0, so a one-null sequence gives 17 * 31 = 527,
                // while an empty one gives 17.
                return items.Aggregate(17, (hash, item) => hash * 31 + (item == null ? 0 : item.GetHashCode()));
            }
        }
    }
}
