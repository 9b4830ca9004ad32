using System.Runtime.InteropServices;

/// <summary>
/// One button capability of a HID device as hid.dll's HidP_GetButtonCaps writes it
/// (HIDP_BUTTON_CAPS): a 72-byte record that the caller hands on without reading its fields, so
/// only its size is kept.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 72)]
internal struct ExplicitRecordLayout
{
}
