/*
 * Ties a target's membership in a container to a using block: the constructor adds the target, and
 * the first Dispose removes it and, when the target is a ClientConstants, applies it to the
 * tracker. Later Dispose calls do nothing, and a null container or tracker is skipped.
 */
using System;

internal sealed class DisposableScope : IDisposable
{
    private readonly IScopeTarget target;
    private readonly IItemContainer container;
    private readonly IChangeTracker tracker;
    private bool disposed;

    public DisposableScope(IItemContainer container, IChangeTracker tracker, IScopeTarget target)
    {
        this.container = container;
        this.tracker = tracker;
        this.target = target;
        this.container?.AddItem(target);
    }

    private void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }
        if (disposing)
        {
            container?.RemoveItem(target);
            ClientConstants constants = target as ClientConstants;
            if (constants != null)
            {
                tracker?.ApplyChange(constants);
            }
        }
        disposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
    }
}
