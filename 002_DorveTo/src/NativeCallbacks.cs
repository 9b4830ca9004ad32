/*
 * Delegate types marshalled as unmanaged function pointers. Two use the Winapi convention and take
 * seven parameters that end in nint wParam and lParam; one uses Cdecl and takes a code and a data
 * pointer.
 */
using System.Runtime.InteropServices;

[UnmanagedFunctionPointer(CallingConvention.Winapi)]
internal delegate void WindowCallback(NativeWindowContext context, NativeWindowEventData eventData, int id, NativeWindowFlags flags, int count, nint wParam, nint lParam);

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void NativeCallback(int code, nint data);

[UnmanagedFunctionPointer(CallingConvention.Winapi)]
internal delegate void RenderCallback(NativeDeviceContext context, NativeEventData eventData, int id, NativeHookFlags flags, int count, nint wParam, nint lParam);
