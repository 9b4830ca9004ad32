/// <summary>
/// The format in which a parsed value is given.
/// </summary>
internal enum FormatKind
{
}
