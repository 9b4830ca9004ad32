/// <summary>
/// The device that a usage session runs on, as the session reports it.
/// </summary>
internal sealed class ElementInfo
{
}
