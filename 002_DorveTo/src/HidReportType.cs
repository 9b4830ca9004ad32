/// <summary>
/// The kind of HID report that the hid.dll HidP_ calls of <see cref="HidNativeMethods"/> read
/// (HIDP_REPORT_TYPE: input, output, feature).
/// </summary>
internal enum HidReportType
{
    Input = 0,
    Output = 1,
    Feature = 2,
}
