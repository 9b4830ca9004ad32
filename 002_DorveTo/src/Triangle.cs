/*
 * Immutable value that stores three Vector32 corners in a fixed order. The many accessor pairs
 * return the same three fields under different names. ToList and GetCorners build a new three-item
 * collection on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal struct Triangle
{
    private readonly Vector32 first;
    private readonly Vector32 second;
    private readonly Vector32 third;

    public Triangle(Vector32 first, Vector32 second, Vector32 third)
    {
        this.first = first;
        this.second = second;
        this.third = third;
    }

    /// <summary>
    /// Enumerates the points once and accepts exactly three of them, kept in input order; passing
    /// two or four points throws ArgumentException.
    /// </summary>
    public Triangle(IEnumerable<Vector32> points)
    {
        IList<Vector32> list = points.ToList();
        if (list.Count != 3)
        {
            throw new ArgumentException("A triangle needs exactly three points.");
        }
        first = list[0];
        second = list[1];
        third = list[2];
    }

    public readonly Vector32 First() { return first; }
    public readonly Vector32 Second() { return second; }
    public readonly Vector32 Third() { return third; }

    public readonly Vector32 GetFirstCorner() => first;
    public readonly Vector32 GetSecondCorner() => second;
    public readonly Vector32 GetThirdCorner() => third;
    public readonly Vector32 GetVertex0() => first;
    public readonly Vector32 GetVertex1() => second;
    public readonly Vector32 GetVertex2() => third;
    public IReadOnlyCollection<Vector32> GetCorners() => ToList();
    public readonly Vector32 GetA() => first;
    public readonly Vector32 GetB() => second;
    public readonly Vector32 GetC() => third;

    /// <summary>
    /// A new list is built on each call, ordered first, second, third, so changing it never changes
    /// the struct.
    /// </summary>
    public IReadOnlyCollection<Vector32> ToList()
    {
        List<Vector32> result = new List<Vector32>();
        result.Add(First());
        result.Add(Second());
        result.Add(Third());
        return result;
    }
}
