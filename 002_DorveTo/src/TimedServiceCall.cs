using System;

internal class TimedServiceCall : ServiceCallBase, IDisposable
{
    private readonly bool _isTimed;

    public TimedServiceCall(string service, string operation, ApplicationInfo application, bool isTimed, params IReportEntry[] entries)
        : base(service, operation, application, entries, true)
    {
        _isTimed = isTimed;
    }

    public bool IsTimed()
    {
        return _isTimed;
    }

    /// <summary>
    /// Records a figure of the call (an imported raster's width and height) on its usage event.
    /// </summary>
    public void AddProperty<T>(string name, T value)
    {
        AddMeasurement(name, value);
    }

    public void Dispose()
    {
        if (IsTimed())
        {
            // Elapsed time is measured from the base class StartTime up to disposal, in UTC.
            TimeSpan elapsed = DateTime.UtcNow - StartTime;
            double milliseconds = elapsed.TotalMilliseconds;
            this.AddMeasurement<double>(StringResolver.ResolveString(-1973042945), milliseconds);
        }
        // The session ends whether or not timing was on.
        HostBridge.EndSession(Session);
    }
}
