/// <summary>
/// Read-only view of surface content as seven lists, returned by GetPoints through GetTins. Going
/// by element type, these are Vector32, LineRecord, Edge2, Contour3, Hole, ContourRecord and
/// IndexCollector.
/// </summary>
internal interface Surface2
{
    System.Collections.Generic.IReadOnlyList<Vector32> GetPoints();
    System.Collections.Generic.IReadOnlyList<LineRecord> GetLines();
    System.Collections.Generic.IReadOnlyList<Edge2> GetArcs();
    System.Collections.Generic.IReadOnlyList<Contour3> GetTexts();
    System.Collections.Generic.IReadOnlyList<Hole> GetSurfaces();
    System.Collections.Generic.IReadOnlyList<ContourRecord> GetContours();
    System.Collections.Generic.IReadOnlyList<IndexCollector> GetTins();
}
