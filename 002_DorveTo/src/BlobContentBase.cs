/// <summary>
/// The colour content that a surface factory makes from a survey grid for drawing; the kinds of
/// content derive from it.
/// </summary>
internal abstract class BlobContentBase
{
}
