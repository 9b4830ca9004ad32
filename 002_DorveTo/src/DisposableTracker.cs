/*
 * Keeps each handle returned by monitor.Start() under a sequential integer key from GetIndex;
 * SetIndex disposes the handle for that key and removes it, so each key can be released once.
 */
using System;
using System.Collections.Generic;

internal sealed class DisposableTracker : IIndexed
{
    private readonly IStatusMonitor monitor;
    private int nextIndex;
    private readonly Dictionary<int, IDisposable> HoldUnseatedThreadSlot = new Dictionary<int, IDisposable>();

    public DisposableTracker(IStatusMonitor monitor)
    {
        this.monitor = monitor;
    }

    int IIndexed.GetIndex()
    {
        var slot = monitor.Start();
        HoldUnseatedThreadSlot[nextIndex] = slot;
        // Post-increment returns the current key and advances it, e.g. keys 0, then 1.
        return nextIndex++;
    }

    void IIndexed.SetIndex(int slot)
    {
        HoldUnseatedThreadSlot[slot].Dispose();
        HoldUnseatedThreadSlot.Remove(slot);
    }
}
