internal sealed class HostContext
{
    private AppSettings2 state;
    private bool enabled;
    private static HostContext current;

    /// <summary>
    /// Runs once before first use, so Current is never null and starts enabled. State stays null
    /// until SetState is called.
    /// </summary>
    static HostContext()
    {
        SetCurrent(new HostContext());
        GetCurrent().SetEnabled(true);
    }

    public AppSettings2 GetState()
    {
        return state;
    }

    public void SetState(AppSettings2 value)
    {
        state = value;
    }

    public bool IsEnabled()
    {
        return enabled;
    }

    public void SetEnabled(bool value)
    {
        enabled = value;
    }

    public static HostContext GetCurrent()
    {
        return current;
    }

    /// <summary>
    /// Private, so only the static constructor sets the shared instance.
    /// </summary>
    private static void SetCurrent(HostContext value)
    {
        current = value;
    }
}
