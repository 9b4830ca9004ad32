/// <summary>
/// The constructor of the one-shot service call: the event is opened and completed at once.
/// </summary>
internal sealed partial class ServiceCallFactory
{
    private ServiceCallFactory(string service, string operation, ApplicationInfo application, IReportEntry[] entries)
        : base(service, operation, application, entries, false)
    {
        HostBridge.EndSession(Session);
    }
}
