using System;

/// <summary>
/// A native handle (a rendering context or a device) as a value: two handles are equal when their
/// pointers are, so it serves as a dictionary key.
/// </summary>
internal readonly struct NativeHandle4 : IEquatable<NativeHandle4>
{
    public static readonly NativeHandle4 Zero = new NativeHandle4(IntPtr.Zero);

    private readonly IntPtr handle;

    public NativeHandle4(IntPtr handle)
    {
        this.handle = handle;
    }

    public IntPtr GetHandle() => handle;

    public bool Equals(NativeHandle4 other) => handle == other.handle;

    public override bool Equals(object obj) => obj is NativeHandle4 other && Equals(other);

    public override int GetHashCode() => handle.GetHashCode();

    public override string ToString() => "0x" + handle.ToString("X");

    public static bool operator ==(NativeHandle4 left, NativeHandle4 right) => left.Equals(right);

    public static bool operator !=(NativeHandle4 left, NativeHandle4 right) => !left.Equals(right);

    public static explicit operator IntPtr(NativeHandle4 value) => value.handle;
}
