/// <summary>
/// Cdecl native callback taking a context, an int value and a data pointer, and returning an int.
/// </summary>
[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Cdecl)]
internal delegate int NativeIntCallback(nint context, int value, nint data);
