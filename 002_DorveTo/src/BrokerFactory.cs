internal sealed class BrokerFactory : IFilterChain
{
    public bool IsEnabled()
    {
        return IsDirty();
    }

    /// <summary>
    /// IsEnabled, IsDirty and IsValid all report only whether NativeRuntime is available.
    /// </summary>
    public bool IsDirty()
    {
        return NativeRuntime.IsAvailable();
    }

    public bool IsValid()
    {
        return IsDirty();
    }

    public IEndpointClient ApplyFilter(HostContext2 context, ReportSettings settings, RenderSession session)
    {
        // The STA check wins over the report settings, and the status is not set on that path.
        if (context.RequiresSta())
        {
            return new StaUiRunner(context, session);
        }
        if (settings == ReportSettings.System)
        {
            // The status is set on the state store before the session is created.
            session.GetStateStore().Info(StringResolver.ResolveString(-1973410495));
            return new SystemSession(session.GetConnection().GetSyncService(), session.GetStateStore(), context.GetOwner(), null);
        }
        session.GetStateStore().Info(StringResolver.ResolveString(-1973410459));
        return new ScopedExecution(context, session);
    }
}
