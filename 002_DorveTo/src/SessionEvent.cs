/// <summary>
/// What the session event handlers receive. No caller raises one or reads a member of it yet, so it
/// has none.
/// </summary>
public sealed class SessionEvent
{
}
