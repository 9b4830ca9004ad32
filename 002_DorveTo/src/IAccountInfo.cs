/// <summary>
/// Public account contract hidden from editor browsing, returning account id, environment and
/// tenant id as strings. Its Name property is marked obsolete with the error flag set, so any
/// compiled use fails and points to IAccount.Username.
/// </summary>
[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
public interface IAccountInfo
{
    string GetAccountId();

    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    [System.ObsoleteAttribute("Use IAccount.Username instead (See https://aka.ms/msal-net-2-released)", true)]
    string Name { get; }
    string GetEnvironment();
    string GetTenantId();
}
