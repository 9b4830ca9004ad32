/// <summary>
/// The tool (input page) that an input handler belongs to.
/// </summary>
internal enum ToolKind
{
    None,
    Currently,
    Drawing,
    Point,
    Line,
    Boundary,
    Water,
    Cad,
    ProfileLine,
    OffsetLine,
    SplitLine,
    Measurement,
    CutFillMap,
    InterpolateZ,
    LevelExtraction,
    Eraser,
    TerrainSnap,
    FlipEdge,
    RemoveEdge,
    TinTerrainRemove
}
