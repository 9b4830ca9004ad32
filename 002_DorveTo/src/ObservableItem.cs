/*
 * Defines an abstract base for a keyed native binding that subclasses fill in by implementing
 * Reset3, Attach, IsActive, Count, SetCount, Resolve and Dispose2. The IBinding members are
 * implemented explicitly and just forward to those abstract members, so each behaviour is written
 * once. Identity comes only from the key field, so two instances with equal keys compare and hash
 * as equal.
 */
using System;

internal abstract partial class ObservableItem : IBinding, IDisposable, IHandleResolver, IEquatable<IHandleResolver>
{
    /// <summary>
    /// GetSnapshot returns this value, and Equals and GetHashCode both depend on it, so changing it
    /// while the object is in a hashed collection breaks lookups.
    /// </summary>
    protected NativeHandle4 key;
    protected AssemblyInfo info;
    private bool disposed;

    public abstract void Reset3();

    public abstract void Attach(INativeHandleHolder holder);

    public abstract bool IsActive();

    public abstract int Count();

    public abstract void SetCount(int value);

    public abstract void Reset();

    public abstract IntPtr Resolve(IntPtr handle);

    /// <summary>
    /// The ANSI copy of the name is freed right after the lookup.
    /// </summary>
    public IntPtr Resolve(string name)
    {
        IntPtr namePointer = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(name);
        IntPtr result = Resolve(namePointer);
        System.Runtime.InteropServices.Marshal.FreeHGlobal(namePointer);
        return result;
    }

    protected abstract void Dispose2(bool disposing);

    void IBinding.Refresh() => Reset3();

    void IBinding.Activate(INativeHandleHolder holder) => Attach(holder);

    bool IBinding.GetInnerReady() => IsActive();

    bool IBinding.IsDisposed() => IsDisposed();

    int IBinding.GetInnerCount() => Count();

    void IBinding.SetInnerCount(int value) => SetCount(value);

    void IBinding.ForwardUpdate(INativeHandleHolder holder) => OnChanged(holder);

    public bool IsDisposed()
    {
        return disposed;
    }

    protected void SetDisposed(bool value)
    {
        disposed = value;
    }

    public bool HasItems()
    {
        return Count() > 0;
    }

    /// <summary>
    /// Treats Count as an on/off switch. True raises a zero or negative count to exactly 1, and
    /// false drops any positive count to 0. A count already on the requested side is left alone, so
    /// a count of 3 stays 3 when value is true.
    /// </summary>
    public void SetNotifying(bool value)
    {
        if (value && Count() <= 0)
        {
            SetCount(1);
            return;
        }

        if (!value && Count() > 0)
        {
            SetCount(0);
        }
    }

    public virtual void OnChanged(INativeHandleHolder holder)
    {
    }

    public AssemblyInfo GetInfo()
    {
        return info;
    }

    public IBinding GetContext()
    {
        return this;
    }

    public NativeHandle4 GetSnapshot()
    {
        return key;
    }

    public void Dispose()
    {
        Dispose2(true);
        GC.SuppressFinalize(this);
    }

    public bool Equals(IHandleResolver other)
    {
        return other != null && GetSnapshot().Equals(other.GetSnapshot());
    }

    public override string ToString()
    {
        return string.Format(StringResolver.ResolveString(-1973204810), GetType().Name, IsActive(), IsDisposed(), HasItems(), Count(), GetInfo(), GetSnapshot());
    }

    public override int GetHashCode()
    {
        return key.GetHashCode();
    }

    /// <summary>
    /// Accepts any IHandleResolver, so two different implementations that share an equal snapshot
    /// count as equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is IHandleResolver))
            return false;

        return Equals((IHandleResolver)obj);
    }
}
