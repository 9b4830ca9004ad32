using System;

/// <summary>
/// Wraps a native image handle; equality and hashing depend only on the handle value.
/// </summary>
internal struct NativeImage : IEquatable<NativeImage> {
    #region Fields

    IntPtr _handle;

    /// <summary>
    /// Default value with a zero handle.
    /// </summary>
    public static readonly NativeImage Empty;

    #endregion // Fields

    #region Public methods

    public void Write(IntPtr target, NativeEnumCallback2 callback) {
        DesktopApi.SetUserData(_handle, target, callback);
    }

    public IntPtr Duplicate() {
        return DesktopApi.GetUserData(_handle);
    }

    public int GetIdValue() {
        // ToInt32 throws on a 64-bit process if the returned pointer does not fit in 32 bits.
        return ((IntPtr)DesktopApi.GetHandle(_handle)).ToInt32();
    }

    public int Width {
        get { return DesktopApi.GetWidth(_handle); }
    }

    public int Height {
        get { return DesktopApi.GetHeight(_handle); }
    }

    public int GetFlags() {
        return DesktopApi.GetStride(_handle);
    }

    /// <summary>
    /// Zeroes the handle after the native release so this copy no longer refers to it; other copies
    /// of the struct still hold the old handle.
    /// </summary>
    public void Release() {
        DesktopApi.DestroyBuffer(this);
        _handle = IntPtr.Zero;
    }

    #endregion // Public methods

    #region Equality

    public static bool operator ==(NativeImage first, NativeImage second) {
        return first.Equals(second);
    }

    public static bool operator !=(NativeImage first, NativeImage second) {
        return !first.Equals(second);
    }

    public override bool Equals(object value) {
        if (!(value is NativeImage))
            return false;
        return Equals((NativeImage)value);
    }

    public override int GetHashCode() {
        return _handle.GetHashCode();
    }

    public override string ToString() {
        return string.Format(StringResolver.ResolveString(-1973082067), _handle);
    }

    public bool Equals(NativeImage other) {
        return _handle == other._handle;
    }

    #endregion // Equality
}
