/// <summary>
/// One entry of a project's stored settings.
/// </summary>
internal sealed class EntryInfo
{
}
