/// <summary>
/// Holds one error-report handler; SetHandler replaces any earlier one, and OnNotification does
/// nothing with the logger.
/// </summary>
internal sealed class NotifierBase : ReportBase {
    private System.Func<ErrorReport, System.Threading.Tasks.Task> _handler;
    public System.Func<ErrorReport, System.Threading.Tasks.Task> GetHandler() {
        return _handler;
    }
    public void SetHandler(System.Func<ErrorReport, System.Threading.Tasks.Task> handler) {
        _handler = handler;
    }
    public void OnNotification(ILogger2 logger) {
    }
}
