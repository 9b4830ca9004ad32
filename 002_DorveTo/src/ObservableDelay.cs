using System;
using System.Threading.Tasks;

/// <summary>
/// The progress of one run on the progress display that ResultStream hands out: each report goes to
/// the display with its message (or the caption when it has none); once the user has cancelled on
/// the display, the next report throws OperationCanceledException; disposing hides the display.
/// </summary>
internal sealed class ObservableDelay : PeriodicRunner
{
    private readonly IAsyncCommands3 display;

    private readonly string caption;

    public ObservableDelay(IStatusMonitor statusMonitor, IAsyncCommands3 display, IObserver<ObserverState> observer, double intervalSeconds, string caption)
        : base(statusMonitor, observer, intervalSeconds)
    {
        this.display = display;
        this.caption = caption;
    }

    public ObservableDelay(IAsyncCommands3 display, double intervalSeconds, string caption)
        : this(null, display, null, intervalSeconds, caption)
    {
    }

    protected override async Task OnTickAsync(double progress, string message)
    {
        if (await display.CheckAsync(progress, string.IsNullOrEmpty(message) ? caption : message))
        {
            throw new OperationCanceledException();
        }
    }

    public override void Dispose()
    {
        base.Dispose();
        display.Reset();
    }
}
