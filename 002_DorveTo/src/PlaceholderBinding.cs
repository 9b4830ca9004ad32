using System;
using System.Threading;

/// <summary>
/// A binding that owns no native context. Made with no arguments it stands in for a context under
/// a handle of its own; made from an existing context's handle and a name resolver, it stands for
/// that context and resolves names through the resolver.
/// </summary>
internal sealed class PlaceholderBinding : IBinding, IHandleResolver
{
    private static long lastHandle;

    private readonly NativeHandle4 handle;
    private readonly Factories.NameResolver resolver;
    private int count;
    private bool disposed;

    public PlaceholderBinding()
        : this(new NativeHandle4(new IntPtr(Interlocked.Increment(ref lastHandle))), null)
    {
    }

    public PlaceholderBinding(NativeHandle4 handle, Factories.NameResolver resolver)
    {
        this.handle = handle;
        this.resolver = resolver;
    }

    public void Refresh()
    {
    }

    public void Activate(INativeHandleHolder holder)
    {
    }

    public bool GetInnerReady() => !disposed;

    public bool IsDisposed() => disposed;

    public int GetInnerCount() => count;

    public void SetInnerCount(int value) => count = value;

    public void ForwardUpdate(INativeHandleHolder holder)
    {
    }

    public void Reset()
    {
    }

    public AssemblyInfo GetInfo() => null;

    public IBinding GetContext() => this;

    public NativeHandle4 GetSnapshot() => handle;

    /// <summary>
    /// Without a resolver no name resolves: the result is zero.
    /// </summary>
    public IntPtr Resolve(string name) => resolver == null ? IntPtr.Zero : resolver(name);

    public IntPtr Resolve(IntPtr name) => Resolve(System.Runtime.InteropServices.Marshal.PtrToStringAnsi(name));

    public void Dispose() => disposed = true;
}
