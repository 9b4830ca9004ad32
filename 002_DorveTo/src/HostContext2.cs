/// <summary>
/// The window context of an interactive sign-in: its owner, whether it must run on an STA thread,
/// the options of the browser it currently uses (null when none), and the synchronization context
/// of the owner's thread that an embedded sign-in dialog is posted to (null when none).
/// </summary>
internal sealed class HostContext2
{
    private object owner;
    private bool requiresSta;
    private AccountRecord current;
    private System.Threading.SynchronizationContext syncContext;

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

    public System.Threading.SynchronizationContext GetSyncContext()
    {
        return syncContext;
    }
}
