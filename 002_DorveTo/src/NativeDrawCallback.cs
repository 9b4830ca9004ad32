/*
 * Cdecl function-pointer delegate that receives a rectangle and a raw data pointer.
 */
using System;
using System.Runtime.InteropServices;

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate void NativeDrawCallback(int x, int y, int width, int height, IntPtr data);
