namespace DorveTo.Core.Common.Toolkit.Collection
{
    using System.Collections.Generic;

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
    }
}
