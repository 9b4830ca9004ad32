/*
 * LockProvider returns one private object through both interfaces, so callers of either share the
 * same lock. StateSnapshot's ToString formats only Data, ThreadCount, Flags and Status.
 */
using System;

internal sealed class LockProvider : ExecutionContext, IStateFactory
{
    private readonly object Locker = new object();

    object ExecutionContext.GetSyncRoot()
    {
        return Locker;
    }

    object IStateFactory.CreateState()
    {
        return Locker;
    }
}

/// <summary>
/// Sequential layout keeps the fields in declaration order for marshaling.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
internal struct StateSnapshot
{
    public IntPtr Handle;
    public IntPtr Data;
    public int ThreadCount;
    public int Flags;
    public StatusCode Status;
    public long Capacity;
    public long Size;
    public long Offset;
    public int Depth;
    public int Reserved;

    public override string ToString() => string.Format(StringResolver.ResolveString(-1973092292), Data, ThreadCount, Flags, Status);
}
