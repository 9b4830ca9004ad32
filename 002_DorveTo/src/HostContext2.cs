/// <summary>
/// The window context of an interactive sign-in: its owner, whether it must run on an STA thread,
/// and the options of the browser it currently uses (null when none).
/// </summary>
internal sealed class HostContext2
{
    private object owner;
    private bool requiresSta;
    private AccountRecord current;

    public object GetOwner()
    {
        return owner;
    }

    public bool RequiresSta()
    {
        return requiresSta;
    }

    public AccountRecord GetCurrent()
    {
        return current;
    }
}
