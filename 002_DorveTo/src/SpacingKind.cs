/// <summary>
/// Whether a bound object is reused or replaced when it is read.
/// </summary>
internal enum SpacingKind
{
}
