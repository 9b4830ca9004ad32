/// <summary>
/// Where a macOS event tap goes among the taps already placed (CGEventTapPlacement); the HID input
/// manager takes the default, ahead of the others.
/// </summary>
internal enum CreateOptions
{
}
