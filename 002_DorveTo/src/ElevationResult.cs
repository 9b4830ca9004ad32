/// <summary>
/// The height samples that a surface factory makes from an elevation grid for drawing; the kinds of
/// sample set derive from it.
/// </summary>
internal abstract class ElevationResult
{
}
