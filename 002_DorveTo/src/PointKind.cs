/// <summary>
/// The state of a triangulation vertex: an ordinary one, or one that the triangulation ignores
/// (a duplicate, or one left out of the mesh).
/// </summary>
internal enum PointKind
{
    None,
    Ignored
}
