/// <summary>
/// The outcome of checking the vertices of an edited item: why the shape was rejected, or the
/// point and symbol cases that pass without a shape check.
/// </summary>
internal enum VertexCheckResult
{
    InvalidGeometry,
    SinglePoint,
    SymbolPoint,
    InvalidRing,
    InvalidPath,
    SelfIntersection
}
