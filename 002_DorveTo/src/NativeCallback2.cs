/// <summary>
/// Delegate type for a native callback using the platform's default calling convention. It receives
/// a code, two NativeValue arguments, flags, and two pointer-sized context values.
/// </summary>
[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
internal delegate void NativeCallback2(int code, NativeValue first, NativeValue second, int flags, nint context, nint userData);
