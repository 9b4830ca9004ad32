/// <summary>
/// The status a GLX query returns; Success when the call succeeded.
/// </summary>
internal enum GlxStatus
{
    Success = 0,
}
