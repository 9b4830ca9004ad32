/*
 * Wraps a native handle together with the owner handle, tag, index, parent link, descriptor,
 * binding and raw pointers that travel with it. A child built from a parent copies the parent's
 * tag, owner handle, index and state reference, so related wrappers share that context. The
 * remaining fields are set afterward through the setters. ReadInterfaceId marshals a StateSnapshot
 * from the stored pointer on each call. Equality and hashing use only the handle and the owner
 * handle.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class ComObject : INativeHandleHolder, IDisposable
{
    private IntPtr handle;
    private IntPtr ownerHandle;
    /// <summary>
    /// Taken from the parent in the constructor; no other member of this class assigns it.
    /// </summary>
    private StateSnapshot state;
    private ComObject parent;
    private IntPtr tag;
    private int index;
    private ComInfo descriptor;
    private IntPtr interfaceIdPointer;
    private IntPtr reserved;
    private AssemblyInfo binding;

    /// <summary>
    /// With a null parent, only the handle is set. The owner handle, tag, index and state keep
    /// their default or zero values until the setters are called.
    /// </summary>
    public ComObject(IntPtr handle, ComObject parent)
    {
        this.handle = handle;
        SetParent(parent);
        if (parent != null)
        {
            SetTag(parent.GetTag());
            ownerHandle = parent.ownerHandle;
            SetIndex(parent.GetIndex());
            state = parent.state;
        }
    }

    public IntPtr GetHandle()
    {
        return this.handle;
    }

    public void set_Handle(IntPtr value)
    {
        handle = value;
    }

    public ComObject GetParent()
    {
        return parent;
    }

    public void SetParent(ComObject value)
    {
        parent = value;
    }

    public IntPtr GetTag()
    {
        return this.tag;
    }

    public void SetTag(IntPtr value)
    {
        tag = value;
    }

    public IntPtr GetOwnerHandle()
    {
        return this.ownerHandle;
    }

    public void SetOwnerHandle(IntPtr value)
    {
        ownerHandle = value;
    }

    public int GetIndex()
    {
        return this.index;
    }

    public void SetIndex(int value)
    {
        index = value;
    }

    /// <summary>
    /// Reads from native memory on every call rather than caching. A zero pointer yields
    /// default(StateSnapshot) instead of dereferencing.
    /// </summary>
    public StateSnapshot ReadInterfaceId()
    {
        if (GetInterfaceIdPointer() != IntPtr.Zero)
            return (StateSnapshot)Marshal.PtrToStructure(GetInterfaceIdPointer(), typeof(StateSnapshot));
        return default(StateSnapshot);
    }

    public ComInfo GetDescriptor()
    {
        return descriptor;
    }

    public void SetDescriptor(ComInfo value)
    {
        descriptor = value;
    }

    /// <summary>
    /// Alias for GetHandle; SetHandleValue below is the matching alias for set_Handle.
    /// </summary>
    public IntPtr GetHandle4()
    {
        return GetHandle();
    }

    public void SetHandleValue(IntPtr value)
    {
        set_Handle(value);
    }

    public IntPtr GetInterfaceIdPointer()
    {
        return this.interfaceIdPointer;
    }

    public void SetInterfaceIdPointer(IntPtr value)
    {
        interfaceIdPointer = value;
    }

    public IntPtr GetReserved()
    {
        return this.reserved;
    }

    public void SetReserved(IntPtr value)
    {
        reserved = value;
    }

    public AssemblyInfo GetBinding()
    {
        return binding;
    }

    public void SetBinding(AssemblyInfo value)
    {
        binding = value;
    }

    public void Dispose()
    {
        // This method intentionally left blank
    }

    public override string ToString()
    {
        // The parent is formatted recursively, so a chain of parents produces nested text. A null
        // parent is replaced by a resolved placeholder string.
        return string.Format(StringResolver.ResolveString(-1973088918), GetOwnerHandle(), GetIndex(), GetHandle(), GetParent() != null ? GetParent().ToString() : StringResolver.ResolveString(-1973418720));
    }

    public override bool Equals(object other)
    {
        if (other == null)
            return false;

        if (GetType() != other.GetType())
            return false;

        ComObject _other = (ComObject)other;

        if (_other == null)
            return false;

        // Parent, tag, index and descriptor are ignored, so two wrappers of the same handle under
        // the same owner compare equal.
        return ownerHandle.Equals(_other.ownerHandle) && handle.Equals(_other.handle);
    }

    public override int GetHashCode()
    {
        // Combines the same two fields that Equals compares, which keeps equal objects at equal
        // hash codes.
        return (this.handle.GetHashCode() ^ this.ownerHandle.GetHashCode());
    }
}
