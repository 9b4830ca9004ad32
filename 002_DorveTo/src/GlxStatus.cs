/// <summary>
/// The status a GLX query returns (0 when the call succeeded).
/// </summary>
internal enum GlxStatus
{
}
