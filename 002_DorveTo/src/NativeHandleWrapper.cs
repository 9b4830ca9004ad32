/*
 * Extends EglSurface with a count, a handle and a required NativeBuffer2 context. All three are
 * fixed at construction because their setters are private.
 */
using System;

internal sealed class NativeHandleWrapper : EglSurface
{
    private int count;
    private NativeBuffer2 context;
    private IntPtr handle;

    /// <summary>
    /// Only display reaches the base constructor; its first and third arguments are IntPtr.Zero.
    /// The handle argument is kept in this class's own field, and a null context throws
    /// ArgumentNullException.
    /// </summary>
    public NativeHandleWrapper(IntPtr display, int count, IntPtr handle, NativeBuffer2 context)
        : base(IntPtr.Zero, display, IntPtr.Zero)
    {
        if (context == null)
        {
            throw new ArgumentNullException();
        }

        SetCount(count);
        SetHandle3(handle);
        SetContext2(context);
    }

    public int GetCount()
    {
        return count;
    }

    private void SetCount(int count)
    {
        this.count = count;
    }

    public NativeBuffer2 GetContext2()
    {
        return context;
    }

    private void SetContext2(NativeBuffer2 context)
    {
        this.context = context;
    }

    public IntPtr GetHandle3()
    {
        return handle;
    }

    private void SetHandle3(IntPtr handle)
    {
        this.handle = handle;
    }
}
