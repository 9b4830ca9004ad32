/// <summary>
/// One of the startup components that ServiceRegistrar3 registers by its own type and the start (App)
/// creates once, for selection changes. The registrars and the start are its only callers: they build it
/// and call nothing on it, and no file says what it subscribes to, so it holds only the
/// constructor they use.
/// </summary>
internal sealed class SelectionRelay
{
}
