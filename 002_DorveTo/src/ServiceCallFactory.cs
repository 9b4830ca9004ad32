internal sealed partial class ServiceCallFactory : ServiceCallBase
{
    public static void StartServiceCall(string service, string operation, ApplicationInfo application, IReportEntry[] entries)
    {
        // The new instance is not kept, so the call's effect lies entirely in its constructor.
        new ServiceCallFactory(service, operation, application, entries);
    }
}
