using System.Runtime.InteropServices;

/// <summary>
/// A HID device's top-level capabilities as hid.dll's HidP_GetCaps fills them (HIDP_CAPS): a
/// 64-byte record passed by reference, of which only the size is kept, as nothing reads its fields.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
internal struct NativeHeaderPadded
{
}
