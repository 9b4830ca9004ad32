/*
 * Declares a Winapi-convention callback that receives a window, a device context, a code, a
 * message kind, a value, and wParam and lParam pointers.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Winapi selects the platform's default convention, which is stdcall on 32-bit Windows.
/// </summary>
[UnmanagedFunctionPointer( CallingConvention.Winapi )]
internal delegate void NativeWinCallback(NativeWindowHandle window, NativeDeviceContext2 context, int code, NativeMessageKind kind, int value, IntPtr wParam, IntPtr lParam);
