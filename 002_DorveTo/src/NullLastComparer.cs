using System.Collections.Generic;

internal sealed class NullLastComparer<T> : IComparer<LinkedNode2<T>>
{
    int IComparer<LinkedNode2<T>>.Compare(LinkedNode2<T> first, LinkedNode2<T> second)
    {
        // The same reference compares equal. Two distinct weightless nodes still return 1.
        if (ReferenceEquals(first, second))
        {
            return 0;
        }
        if (first == null || !first.GetWeight().HasValue)
        {
            return 1;
        }
        if (second == null || !second.GetWeight().HasValue)
        {
            return -1;
        }
        // Equal weights give -1, never 0, so the sort order among ties is not stable.
        return first.GetWeight() <= second.GetWeight() ? -1 : 1;
    }
}
