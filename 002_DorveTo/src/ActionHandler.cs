/// <summary>
/// The handler that a ConfigItem keeps.
/// </summary>
internal sealed class ActionHandler
{
}
