namespace DorveTo.Core.Common.Toolkit.Collection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal static class ListExtensions
    {
        /// <summary>
        /// Drops every entry after the first count; a shorter list stays as it is.
        /// </summary>
        public static void KeepFirst<T>(this List<T> list, int count)
        {
            if (list.Count > count)
            {
                list.RemoveRange(count, list.Count - count);
            }
        }

        /// <summary>
        /// Entries without a key come first, in their given order; the others follow from the
        /// largest key down.
        /// </summary>
        public static IOrderedEnumerable<T> OrderByDescendingNullFirst<T, TKey>(this IEnumerable<T> source, Func<T, TKey?> key)
            where TKey : struct
        {
            return source.OrderBy(x => key(x).HasValue).ThenByDescending(key);
        }
    }
}
