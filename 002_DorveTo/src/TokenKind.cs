/// <summary>
/// How a JSON reader is asked to read the next value: as it comes, or as a given type.
/// </summary>
internal enum TokenKind
{
    Read,
    ReadAsInt32,
    ReadAsString,
    ReadAsDateTimeOffset
}
