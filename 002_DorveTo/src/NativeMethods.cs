/// <summary>
/// Values that native Windows calls return.
/// </summary>
internal static class NativeMethods
{
    /// <summary>
    /// An NTSTATUS code, as the bcrypt.dll functions return it; zero is success.
    /// </summary>
    internal enum NativeStatus : uint
    {
        Success = 0x00000000,
    }
}
