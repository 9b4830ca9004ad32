/*
 * Declares a Cdecl native callback that carries four ints and an opaque user-data pointer.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Hold a reference to any instance handed to native code, or the garbage collector may collect it
/// while native code still calls it.
/// </summary>
[UnmanagedFunctionPointer( CallingConvention.Cdecl )]
internal delegate void NativeCallback4(int first, int second, int third, int fourth, IntPtr userData);
