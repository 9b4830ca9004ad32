/*
 * Winapi-convention callback receiving a handle, kind, index, flags, count, data pointer and
 * context pointer.
 */
using System;
using System.Runtime.InteropServices;

[UnmanagedFunctionPointer(CallingConvention.Winapi)]
internal delegate void NativeEnumCallback(NativeObjectHandle handle, NativeObjectKind kind, int index, NativeObjectFlags flags, int count, IntPtr data, IntPtr context);
