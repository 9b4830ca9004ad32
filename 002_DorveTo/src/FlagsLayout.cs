using System.Runtime.InteropServices;

/// <summary>
/// One control value of a HID report as hid.dll's HidP_GetData lists it (HIDP_DATA): an 8-byte
/// record of which only the size is kept, as nothing reads its fields.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct FlagsLayout
{
}
