/// <summary>
/// A doubly linked node holding a value, an optional weight and a spatial index used to measure
/// segments between neighbouring values. The links are plain fields set by callers: SetNext does
/// not update the other node's previous link, so callers keep the chain consistent. DistanceToNext
/// and DistanceToPrevious return null at the chain's ends; otherwise they ask the spatial index for
/// the segment, passing the value further along the chain first in both cases.
/// </summary>
internal sealed class LinkedNode2<T>
{
    private readonly ISpatialIndex<T> _spatialIndex;

    private LinkedNode2<T> _previous;

    private LinkedNode2<T> _next;

    private double? _weight;

    private readonly T _value;

    public LinkedNode2(double? weight, T value, ISpatialIndex<T> spatialIndex)
    {
        SetWeight(weight);
        _value = value;
        _spatialIndex = spatialIndex;
    }

    public LinkedNode2<T> GetNext()
    {
        return _next;
    }

    public void SetNext(LinkedNode2<T> next)
    {
        _next = next;
    }

    public LinkedNode2<T> GetPrevious()
    {
        return _previous;
    }

    public void SetPrevious(LinkedNode2<T> previous)
    {
        _previous = previous;
    }

    public PointPair2? DistanceToNext()
    {
        if (GetNext() != null)
        {
            return _spatialIndex.GetSegment(GetNext().GetValue(), GetValue());
        }
        return null;
    }

    public PointPair2? DistanceToPrevious()
    {
        if (GetPrevious() != null)
        {
            return _spatialIndex.GetSegment(GetValue(), GetPrevious().GetValue());
        }
        return null;
    }

    public double? GetWeight()
    {
        return _weight;
    }

    public void SetWeight(double? weight)
    {
        _weight = weight;
    }

    public T GetValue()
    {
        return _value;
    }
}
