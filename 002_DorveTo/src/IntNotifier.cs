/// <summary>
/// Sends an integer value through a timed service call.
/// </summary>
internal sealed class IntNotifier : TimedServiceCall
{
    public IntNotifier(string service, string operation, ApplicationInfo application, bool isTimed, params IReportEntry[] entries)
        : base(service, operation, application, isTimed, entries)
    {
    }

    public void NotifyValue(int value)
    {
        this.AddProperty<int>(StringResolver.ResolveString(-1973154381), value);
    }
}
