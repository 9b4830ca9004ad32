/// <summary>
/// How the offset builder treats a path's ends: as a closed polygon, or as an open path whose
/// ends are cut square at the end points.
/// </summary>
internal enum OffsetEndType
{
    ClosedPolygon,
    OpenButt
}
