using System;
using System.Collections.Generic;
using System.Linq;

namespace DorveTo.Core.Common.Toolkit.MoreLinq
{
    /// <summary>
    /// The additional extension methods missing from LINQ.
    /// </summary>
    internal static class MoreEnumerable
    {
        /// <summary>
        /// Returns the maximum by element of the sequence.
        /// </summary>
        /// <typeparam name="TSource">Type of source.</typeparam>
        /// <typeparam name="TKey">Type of key to sort by.</typeparam>
        /// <param name="source">The source that is being traversed. Cannot be null.</param>
        /// <param name="selector">The key selection function. Cannot be null.</param>
        /// <returns>First occurrence of element of type TSource that has the maximum key.</returns>
        public static TSource MaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return source.MaxBy(selector, Comparer<TKey>.Default);
        }

        /// <summary>
        /// Returns the maximum by element of the sequence.
        /// </summary>
        /// <typeparam name="TSource">Type of source.</typeparam>
        /// <typeparam name="TKey">Type of key to sort by.</typeparam>
        /// <param name="source">The source that is being traversed. Cannot be null.</param>
        /// <param name="selector">The key selection function. Cannot be null.</param>
        /// <returns>First occurrence of key of type TSource that is associated with source with the maximum key.</returns>
        public static TSource FirstMaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return source.FirstMaxBy(selector, Comparer<TKey>.Default);
        }

        /// <summary>
        /// Returns the maximum by selected key of the sequence.
        /// </summary>
        /// <typeparam name="TSource">Type of source.</typeparam>
        /// <typeparam name="TKey">Type of key to sort by.</typeparam>
        /// <param name="source">The source that is being traversed. Cannot be null.</param>
        /// <param name="selector">The key selection function. Cannot be null.</param>
        /// <returns>Last occurrence of key of type TSource that is associated with source with the maximum key.</returns>
        public static TSource LastMaxBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> selector)
        {
            return source.LastMaxBy(selector, Comparer<TKey>.Default);
        }

        /// <summary>
        /// Returns the maximum by selected key of the sequence.
        /// </summary>
        /// <typeparam name="TSource">Type of source.</typeparam>
        /// <typeparam name="TKey">Type of key to sort by.</typeparam>
        /// <param name="source">The source that is being traversed. Cannot be null.</param>
        /// <param name="selector">The key selection function. Cannot be null.</param>
        /// <param name="comparer">The key comparer function. Cannot be null.</param>
        /// <returns>First occurrence of key of type TSource that is associated with source with the maximum key.</returns>
        public static TSource MaxBy<TSource, TKey>(
            this IEnumerable<TSource> source,
            Func<TSource, TKey> selector,
            IComparer<TKey> comparer)
        {
            return source.FirstMaxBy(selector, comparer);
        }

        /// <summary>
        /// Returns the first occurrence of the element of type TSource with the maximum key sorted by the
        /// <paramref name="comparer"/>
        /// </summary>
        /// <typeparam name="TSource">Type of source.</typeparam>
        /// <typeparam name="TKey">Type of key to sort by.</typeparam>
        /// <param name="source">The source that is being traversed. Cannot be null.</param>
        /// <param name="selector">The key selection function. Cannot be null.</param>
        /// <param name="comparer">The key comparer function. Cannot be null.</param>
        /// <returns>First occurrence of element of type TSource that has the maximum key.</returns>
        public static TSource FirstMaxBy<TSource, TKey>(
            this IEnumerable<TSource> source,
            Func<TSource, TKey> selector,
            IComparer<TKey> comparer)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }

            if (comparer == null)
            {
                throw new ArgumentNullException("comparer");
            }

            using (var sourceIterator = source.GetEnumerator())
            {
                // An empty sequence always throws here, whatever TSource is.
                if (!sourceIterator.MoveNext())
                {
                    throw new InvalidOperationException("Sequence contains no elements");
                }

                var result = sourceIterator.Current;
                // The selector runs exactly once per element, and the current best key is cached
                // so it is not recomputed.
                var resultKey = selector(result);
                while (sourceIterator.MoveNext())
                {
                    var candidateElem = sourceIterator.Current;
                    var candidateProjected = selector(candidateElem);
                    // Only a strictly greater key replaces the result, so ties keep the earliest
                    // element. Example: keys 3, 5, 5 return the first element with key 5.
                    if (comparer.Compare(candidateProjected, resultKey) <= 0)
                    {
                        continue;
                    }
                    result = candidateElem;
                    resultKey = candidateProjected;
                }

                return result;
            }
        }

        /// <summary>
        /// Returns the last occurrence of the element of type TSource with the maximum key sorted by the
        /// <paramref name="comparer"/>
        /// </summary>
        /// <typeparam name="TSource">Type of source.</typeparam>
        /// <typeparam name="TKey">Type of key to sort by.</typeparam>
        /// <param name="source">The source that is being traversed. Cannot be null.</param>
        /// <param name="selector">The key selection function. Cannot be null.</param>
        /// <param name="comparer">The key comparer function. Cannot be null.</param>
        /// <returns>Element of type TSource that has the maximum key.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "This is the cleanest way to implement logic for a generic type parameter in all cases.")]
        public static TSource LastMaxBy<TSource, TKey>(
            this IEnumerable<TSource> source,
            Func<TSource, TKey> selector,
            IComparer<TKey> comparer)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (selector == null)
            {
                throw new ArgumentNullException("selector");
            }

            if (comparer == null)
            {
                throw new ArgumentNullException("comparer");
            }

            using (var sourceIterator = source.GetEnumerator())
            {
                if (!sourceIterator.MoveNext())
                {
                    // For an empty sequence, a reference or nullable TSource returns null. A
                    // non-nullable value type throws instead.
                    if (default(TSource) == null)
                    {
                        return default(TSource);
                    }

                    throw new InvalidOperationException("Sequence contains no elements");
                }

                var result = sourceIterator.Current;
                var resultKey = selector(result);
                while (sourceIterator.MoveNext())
                {
                    var candidateElem = sourceIterator.Current;
                    var candidateProjected = selector(candidateElem);
                    // A greater or equal key replaces the result, so ties keep the latest element.
                    // Example: keys 3, 5, 5 return the second element with key 5.
                    if (comparer.Compare(candidateProjected, resultKey) >= 0)
                    {
                        result = candidateElem;
                        resultKey = candidateProjected;
                    }
                }

                return result;
            }
        }
    }
}
