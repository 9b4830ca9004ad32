/// <summary>
/// The common type of the binary content that the geometry factories hand on (a tile's colour map
/// as CachedBlobContent); the receiver casts it back to the concrete content.
/// </summary>
internal abstract class BlobContentBase
{
}
