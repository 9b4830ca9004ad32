using System.Collections.Generic;

internal sealed class NullLastComparer<T> : IComparer<LinkedNode2<T>>
{
    // Order of first sight, used to tell apart distinct nodes of the same weight (or of none),
    // so a sorted set keeps both.
    private readonly Dictionary<LinkedNode2<T>, int> _sightOrder = new Dictionary<LinkedNode2<T>, int>();

    int IComparer<LinkedNode2<T>>.Compare(LinkedNode2<T> first, LinkedNode2<T> second)
    {
        // The same reference compares equal. Distinct nodes never do.
        if (ReferenceEquals(first, second))
        {
            return 0;
        }
        bool firstWeightless = first == null || !first.GetWeight().HasValue;
        bool secondWeightless = second == null || !second.GetWeight().HasValue;
        if (firstWeightless != secondWeightless)
        {
            return firstWeightless ? 1 : -1;
        }
        if (!firstWeightless && first.GetWeight().Value != second.GetWeight().Value)
        {
            return first.GetWeight().Value < second.GetWeight().Value ? -1 : 1;
        }
        if (first == null || second == null)
        {
            return first == null ? 1 : -1;
        }
        // Equal weights, or none on both, fall back to the order of first sight.
        return SightOrder(first).CompareTo(SightOrder(second));
    }

    private int SightOrder(LinkedNode2<T> node)
    {
        if (!_sightOrder.TryGetValue(node, out int order))
        {
            order = _sightOrder.Count;
            _sightOrder.Add(node, order);
        }
        return order;
    }
}
