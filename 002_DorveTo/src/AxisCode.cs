/// <summary>
/// The fields of a macOS mouse event (CGEventField) that the HID input manager reads: the button
/// number and the scroll wheel's point deltas.
/// </summary>
internal enum AxisCode
{
    MouseButtonNumber = 3,
    ScrollWheelPointDeltaAxis1 = 96,
    ScrollWheelPointDeltaAxis2 = 97
}
