/*
 * Declares delegate types that the marshaller can turn into native function pointers, one using
 * the C calling convention and three using the platform default.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Native code may call this only while the delegate object stays reachable, because the garbage
/// collector does not see references held by native code.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void NativeEnumCallback2(NativeImage image, nint context);

[UnmanagedFunctionPointer(CallingConvention.Winapi)]
internal delegate void NativeProcCallback(NativeDispatchHandle handle, NativeCursor cursor, int code, NativeSizeInfo size, int flags, nint wParam, nint lParam);

/// <summary>
/// This has the same parameter list as NativeNotifyCallback, yet the two are distinct delegate
/// types, so a value of one cannot be assigned to the other.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Winapi)]
internal delegate void NativeDrawCallback2(NativeDrawHook handle, NativeDrawEvent target, int code, NativeDrawObjectId info, int flags, nint wParam, nint lParam);

[UnmanagedFunctionPointer(CallingConvention.Winapi)]
internal delegate void NativeNotifyCallback(NativeDrawHook handle, NativeDrawEvent target, int code, NativeDrawObjectId info, int flags, nint wParam, nint lParam);
