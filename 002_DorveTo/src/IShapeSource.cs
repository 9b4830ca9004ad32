/// <summary>
/// Reads the items of a CAD drawing file (DXF).
/// </summary>
internal interface IShapeSource : ICoordinateSystemResolver
{
}
