/*
 * Bundles a two-dimensional sample array, a two-dimensional array of float functions, an origin,
 * bounds and two axis descriptors into fixed fields, plus a mutable index and count. The
 * constructor sets the count to the total number of samples and the index to zero. IsEmpty reads
 * only the count, so a later SetCount call decides emptiness, not the array.
 */
using System;
using DorveTo.Core.Common.Domain.CoordinateSystem;

internal sealed class ProjectionGrid
{
    private readonly float[,] _samples;
    private readonly Func<float, float>[,] _functions;
    private readonly float _originX;
    private readonly float _originY;
    private readonly Rectangle2 _bounds;
    private readonly CoordinateSystemAxisX _xAxis;
    private readonly CoordinateSystemAxisY _yAxis;
    /// <summary>
    /// Index and count are the only state that changes after construction. Nothing keeps the index
    /// inside the count.
    /// </summary>
    private int _index;
    private int _count;

    public ProjectionGrid(
        float[,] samples,
        Func<float, float>[,] functions,
        float originX,
        float originY,
        Rectangle2 bounds,
        CoordinateSystemAxisX xAxis,
        CoordinateSystemAxisY yAxis)
    {
        _samples = samples;
        _originX = originX;
        _originY = originY;
        _bounds = bounds;
        _xAxis = xAxis;
        _yAxis = yAxis;
        _functions = functions;
        // Length on a rectangular array is the total element count, so a 3-by-4 array gives 12. A
        // null samples array throws here.
        SetCount(samples.Length);
        SetIndex(0);
    }

    /// <summary>
    /// Returns the stored array itself, so writes by a caller change this grid's data even though
    /// the field is readonly.
    /// </summary>
    public float[,] Samples()
    {
        return _samples;
    }

    public Func<float, float>[,] Functions()
    {
        return _functions;
    }

    public float OriginX()
    {
        return _originX;
    }

    public float OriginY()
    {
        return _originY;
    }

    public Rectangle2 Bounds()
    {
        return _bounds;
    }

    public CoordinateSystemAxisX XAxis()
    {
        return _xAxis;
    }

    public CoordinateSystemAxisY YAxis()
    {
        return _yAxis;
    }

    public int Index()
    {
        return _index;
    }

    public void SetIndex(int index)
    {
        _index = index;
    }

    public int Count()
    {
        return _count;
    }

    public void SetCount(int count)
    {
        _count = count;
    }

    public bool IsEmpty()
    {
        return Count() == 0;
    }
}
