/// <summary>
/// Maps a measurement to a nullable Vector32 and a point to a non-nullable one.
/// </summary>
internal interface IConverterResolver
{
	Vector32? Resolve(Measurement2 measurement);

	Vector32 Resolve(Point2D point);
}
