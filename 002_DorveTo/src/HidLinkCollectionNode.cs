using System;
using System.Runtime.InteropServices;

/// <summary>
/// One node of a HID device's collection tree as hid.dll's HidP_GetLinkCollectionNodes lists it
/// (HIDP_LINK_COLLECTION_NODE). It ends in a pointer, so its size follows the process's pointer
/// size.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct HidLinkCollectionNode
{
    public ushort LinkUsage;
    public ushort LinkUsagePage;
    public ushort Parent;
    public ushort NumberOfChildren;
    public ushort NextSibling;
    public ushort FirstChild;
    public uint Flags;
    public IntPtr UserContext;
}
