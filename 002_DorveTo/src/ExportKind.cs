/// <summary>
/// The kind of shapefile an export writes: it decides the geometry type and the attribute table,
/// and so which write method the exporter takes.
/// </summary>
internal enum ExportKind
{
    /// <summary>Points, written by WritePoint.</summary>
    Point,

    /// <summary>Lines with their slope figures, written by WriteLine.</summary>
    PolyLine,

    /// <summary>Line segments with one measure (contours), written by WritePolyline.</summary>
    Line,

    /// <summary>One closed ring with its area and perimeter, written by WriteCircle.</summary>
    TriangleMesh,

    /// <summary>Rings of a surface with its area and volume, written by WriteCircles.</summary>
    Surface,

    /// <summary>Volume outlines with their figures, written by WriteTextBlock.</summary>
    Polygon,

    /// <summary>Cut/fill outlines with their figures, written by WriteText.</summary>
    Text,
}
