/// <summary>
/// How a null bound value is handled when written.
/// </summary>
internal enum ValueAlignment
{
}
