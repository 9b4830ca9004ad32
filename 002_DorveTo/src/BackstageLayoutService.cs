/// <summary>
/// The backstage's layout service that MappingBootstrap maps to IStartStop: VsBackstageViewModel
/// starts it when the backstage opens and stops it once the backstage has closed.
/// </summary>
internal sealed class BackstageLayoutService : IStartStop
{
    // Nothing in the build shows what runs while the backstage is open: only the state is kept.
    private bool running;

    void IStartStop.Start() => running = true;

    void IStartStop.Stop() => running = false;
}
