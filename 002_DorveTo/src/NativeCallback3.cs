/*
 * Cdecl callback type taking two native handles and returning an int.
 */
using System.Runtime.InteropServices;

/// <summary>
/// If passed to native code, the delegate instance must stay referenced while native code holds its
/// pointer.
/// </summary>
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
internal delegate int NativeCallback3(nint handle, nint data);
