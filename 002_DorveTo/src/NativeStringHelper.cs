/*
 * Base class for objects that hand strings to native code. It converts between managed strings and
 * NUL-terminated UTF-8 in HGlobal memory, singly or as a table of pointers, while derived types
 * supply their own conversion, native object and disposal. Each buffer must be released with the
 * matching Free method.
 */
using System;
using System.Runtime.InteropServices;

internal unsafe abstract partial class NativeStringHelper
{
    protected abstract IntPtr ToNativeString(string p0);

    protected abstract Object GetNativeObject();

    internal abstract void
        DisposeNative();

    private bool enabled = true;

    public NativeStringHelper()
    {
    }

    protected bool IsEnabled()
    {
        return this.enabled;
    }

    protected void SetEnabled(bool value)
    {
        this.enabled = value;
    }

    /// <summary>
    /// Counts bytes up to the first zero and decodes that many as UTF-8, so the terminator is never
    /// included and a zero first byte yields an empty string.
    /// </summary>
    protected static unsafe string FromNativeString(IntPtr pointer)
    {
        if (pointer == IntPtr.Zero)
        {
            throw new ArgumentException("Must be a non-null pointer to a UTF8 string.");
        }
        sbyte* numPointer = (sbyte*)pointer.ToPointer();
        int length = 0;
        while (numPointer[length] != 0)
        {
            length++;
        }
        return new string((sbyte*)pointer.ToPointer(), 0, length, System.Text.Encoding.UTF8);
    }

    /// <summary>
    /// Writes the string as NUL-terminated UTF-8 into newly allocated native memory, the form
    /// FromNativeString reads; release with FreeNativeString.
    /// </summary>
    protected static IntPtr StringToNative(string value)
    {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(value);
        IntPtr pointer = Marshal.AllocHGlobal(bytes.Length + 1);
        Marshal.Copy(bytes, 0, pointer, bytes.Length);
        Marshal.WriteByte(pointer, bytes.Length, 0);
        return pointer;
    }

    protected static void FreeNativeString(IntPtr pointer)
    {
        Marshal.FreeHGlobal(pointer);
    }

    /// <summary>
    /// Null or empty input returns IntPtr.Zero. If allocating string i fails, only entries before i
    /// were written, so i-- steps back first: a failure at index 2 frees entries 1 and 0, then the
    /// table, and rethrows.
    /// </summary>
    protected static IntPtr ToNativeStringArray(string[] strings)
    {
        IntPtr asPointer = IntPtr.Zero;
        if (strings != null)
        {
            if ((int)strings.Length != 0)
            {
                asPointer = Marshal.AllocHGlobal((int)strings.Length * Marshal.SizeOf(typeof(IntPtr)));
                if (asPointer == IntPtr.Zero)
                {
                    throw new OutOfMemoryException();
                }
                int i = 0;
                try
                {
                    for (i = 0; i < (int)strings.Length; i++)
                    {
                        IntPtr nativeString = StringToNative(strings[i]);
                        Marshal.WriteIntPtr(asPointer, i * (int)Marshal.SizeOf(typeof(IntPtr)), nativeString);
                    }
                }
                catch (OutOfMemoryException)
                {
                    for (i--; i >= 0; i--)
                    {
                        Marshal.FreeHGlobal(Marshal.ReadIntPtr(asPointer, i * (int)Marshal.SizeOf(typeof(IntPtr))));
                    }
                    Marshal.FreeHGlobal(asPointer);
                    throw;
                }
            }
        }
        return asPointer;
    }

    /// <summary>
    /// count must equal the length given to ToNativeStringArray; for IntPtr.Zero with count 0 the
    /// loop is skipped and FreeHGlobal does nothing.
    /// </summary>
    protected static void FreeNativeStringArray(IntPtr pointer, int count)
    {
        for (int i = 0; i < count; i++)
        {
            Marshal.FreeHGlobal(Marshal.ReadIntPtr(pointer, i * (int)Marshal.SizeOf(typeof(IntPtr))));
        }
        Marshal.FreeHGlobal(pointer);
    }
}
