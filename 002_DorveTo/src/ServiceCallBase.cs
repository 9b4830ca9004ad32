using System;

/// <summary>
/// A usage event for one call of a service: it opens the event through the host bridge when built
/// and records figures on it.
/// </summary>
internal abstract class ServiceCallBase
{
    private readonly DateTime startTime;
    private readonly EntryBase session;

    protected ServiceCallBase(string service, string operation, ApplicationInfo application, IReportEntry[] entries, bool inheritParent)
    {
        startTime = DateTime.UtcNow;
        session = HostBridge.BeginSession(service, operation, application, startTime, entries, inheritParent);
    }

    protected DateTime StartTime => startTime;

    protected EntryBase Session => session;

    protected void AddMeasurement<T>(string name, T value)
    {
        HostBridge.SetAttribute(session, name, value);
    }
}
