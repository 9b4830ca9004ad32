using System;
using System.Threading;

/// <summary>
/// The busy scope that MappingBootstrap maps to IBusyScope: counts the scopes still open, so the
/// application stays busy until the last of nested scopes is disposed.
/// </summary>
internal sealed class BusyScopeCounter : IBusyScope
{
    private int _openScopes;

    IDisposable IBusyScope.Begin()
    {
        Interlocked.Increment(ref _openScopes);

        return ActionDisposable.Create(() => Interlocked.Decrement(ref _openScopes));
    }
}
