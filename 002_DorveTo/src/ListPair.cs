/*
 * Holds points and line records, copied into lists at construction and exposed read-only.
 */
using System.Collections.Generic;

internal sealed class ListPair
{
    private readonly List<Point2D> _points;
    private readonly List<LineRecord> _lines;

    public ListPair(IEnumerable<Point2D> points, IEnumerable<LineRecord> lines)
    {
        // ToList copies the sequence, so adding to or removing from the source later leaves these
        // lists unchanged.
        _points = System.Linq.Enumerable.ToList(points);
        _lines = System.Linq.Enumerable.ToList(lines);
    }

    public IReadOnlyList<Point2D> GetPoints() => _points;

    public IReadOnlyList<LineRecord> GetLines() => _lines;
}
