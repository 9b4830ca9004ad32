/// <summary>
/// How IOKit scales a HID element value (IOHIDValueScaleType), for IOHIDValueGetScaledValue.
/// </summary>
internal enum ValueScale
{
    Calibrated = 0,
    Physical = 1
}
