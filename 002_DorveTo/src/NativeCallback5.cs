/// <summary>
/// Winapi-convention native callback taking a window, a Handle, wParam and lParam, and returning
/// nint.
/// </summary>
[System.Security.SuppressUnmanagedCodeSecurity()]
[System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
internal delegate nint NativeCallback5(nint window, Handle handle, nint wParam, nint lParam);
