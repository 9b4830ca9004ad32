/// <summary>
/// Reads the items of a KML or KMZ file.
/// </summary>
internal interface IDrawingImporter : ICoordinateSystemResolver
{
}
