/// <summary>
/// The layer a terrain tile request is for (TileRequest.Layer, QueryOptions.GetOwner). The default
/// value is the request with nothing to fetch: PointTableBuilder gives it an entry with no origin,
/// projection, elevation, boundary or level.
/// </summary>
internal enum PointStatus
{
}
