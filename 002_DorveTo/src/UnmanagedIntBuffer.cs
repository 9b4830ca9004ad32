using System;
using System.Runtime.InteropServices;

/// <summary>
/// Holds an option value in unmanaged memory.
/// </summary>
internal unsafe struct UnmanagedIntBuffer : IDisposable
{
    public int Id;
    private int size;
    private byte* data;

    public UnmanagedIntBuffer(int id, IntOption value)
    {
        Id = id;
        size = 4;
        // Four bytes are allocated for the int value and must be released through Dispose.
        data = (byte*)Marshal.AllocHGlobal(size).ToPointer();
        for (int i = 0; i < size; i++)
        {
            // Stores the value little-endian, lowest byte first.
            data[i] = (byte)((int)value >> i * 8);
        }
    }

    public void Dispose()
    {
        Marshal.FreeHGlobal(new IntPtr(data));
    }
}
