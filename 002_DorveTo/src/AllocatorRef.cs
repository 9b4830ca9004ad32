/// <summary>
/// Where a macOS event tap is placed in the event stream (CGEventTapLocation); the HID input manager
/// takes the default, the HID system level.
/// </summary>
internal enum AllocatorRef
{
}
