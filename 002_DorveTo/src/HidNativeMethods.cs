/*
 * P/Invoke declarations for the Windows HID parser routines in hid.dll, which read capabilities
 * and input, output or feature data out of a device's preparsed data. Every declaration takes the
 * preparsed data as a byte array that is marshalled in only. The report-reading calls also take an
 * unmanaged report pointer with its byte length. Three entry points are declared twice: once with
 * an IntPtr buffer that the caller owns, and once with a managed array that the marshaller fills.
 * Lengths passed by ref go in as capacity and come back as the count written.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

internal sealed class HidNativeMethods
{
    /// <summary>
    /// With this overload the caller allocates and frees the buffer, which must hold
    /// buttonCapsLength records. SetLastError keeps the Win32 error readable through
    /// Marshal.GetLastWin32Error. SuppressUnmanagedCodeSecurity skips the per-call stack walk for
    /// unmanaged-code permission.
    /// </summary>
    [DllImport("hid.dll", EntryPoint = "HidP_GetButtonCaps", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HidStatus GetButtonCaps(HidReportType reportType, IntPtr buttonCaps, ref ushort buttonCapsLength, [In] byte[] preparsedData);

    /// <summary>
    /// [Out] makes the marshaller copy the filled records back into the array. buttonCapsLength
    /// must not exceed the array's length, and on return it holds the number of records written.
    /// </summary>
    [DllImport("hid.dll", EntryPoint = "HidP_GetButtonCaps", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HidStatus GetButtonCaps(HidReportType reportType, [Out] ExplicitRecordLayout[] buttonCaps, ref ushort buttonCapsLength, [In] byte[] preparsedData);

    /// <summary>
    /// HidP_GetCaps fills the struct with the collection's summary, including the button and value
    /// caps counts per report type, which can size the arrays for the caps calls.
    /// </summary>
    [DllImport("hid.dll", EntryPoint = "HidP_GetCaps", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HidStatus GetCaps([In] byte[] preparsedData, ref NativeHeaderPadded capabilities);

    /// <summary>
    /// dataLength goes in as the capacity of the caller's buffer and comes back as the number of
    /// data items found.
    /// </summary>
    [DllImport("hid.dll", EntryPoint = "HidP_GetData", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HidStatus GetData(HidReportType reportType, IntPtr dataList, ref int dataLength, [In] byte[] preparsedData, IntPtr report, int reportLength);

    /// <summary>
    /// GetMaxDataListLength gives an upper bound that can size this array before the call.
    /// </summary>
    [DllImport("hid.dll", EntryPoint = "HidP_GetData", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HidStatus GetData(HidReportType reportType, [Out] FlagsLayout[] dataList, ref int dataLength, [In] byte[] preparsedData, IntPtr report, int reportLength);

    [DllImport("hid.dll", EntryPoint = "HidP_GetLinkCollectionNodes", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HidStatus GetLinkCollectionNodes([Out] HidLinkCollectionNode[] nodes, ref int nodesLength, [In] byte[] preparsedData);

    /// <summary>
    /// Yields the value scaled into the control's physical range as a signed int, unlike
    /// GetUsageValue, which returns the raw unsigned field.
    /// </summary>
    [DllImport("hid.dll", EntryPoint = "HidP_GetScaledUsageValue", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HidStatus GetScaledUsageValue(HidReportType reportType, UsagePage usagePage, short linkCollection, short usage, ref int usageValue, [In] byte[] preparsedData, IntPtr report, int reportLength);

    /// <summary>
    /// Zero for usagePage, linkCollection or usage leaves that criterion unfiltered.
    /// </summary>
    [DllImport("hid.dll", EntryPoint = "HidP_GetSpecificButtonCaps", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HidStatus GetSpecificButtonCaps(HidReportType reportType, UsagePage usagePage, ushort linkCollection, ushort usage, [Out] ExplicitRecordLayout[] buttonCaps, ref ushort buttonCapsLength, [In] byte[] preparsedData);

    /// <summary>
    /// usageList must point to at least usageLength shorts that stay fixed for the call, for
    /// example stackalloc memory. On return usageLength is the number of usages written.
    /// </summary>
    [DllImport("hid.dll", EntryPoint = "HidP_GetUsages", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe HidStatus GetUsages(HidReportType reportType, UsagePage usagePage, short linkCollection, short* usageList, ref int usageLength, [In] byte[] preparsedData, IntPtr report, int reportLength);

    [DllImport("hid.dll", EntryPoint = "HidP_GetUsageValue", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HidStatus GetUsageValue(HidReportType reportType, UsagePage usagePage, short linkCollection, short usage, ref uint usageValue, [In] byte[] preparsedData, IntPtr report, int reportLength);

    [DllImport("hid.dll", EntryPoint = "HidP_GetValueCaps", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HidStatus GetValueCaps(HidReportType reportType, IntPtr valueCaps, ref ushort valueCapsLength, [In] byte[] preparsedData);

    [DllImport("hid.dll", EntryPoint = "HidP_GetValueCaps", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HidStatus GetValueCaps(HidReportType reportType, [Out] NativeEventRecord[] valueCaps, ref ushort valueCapsLength, [In] byte[] preparsedData);

    /// <summary>
    /// Returns a plain int count instead of a status: the largest data list GetData can produce for
    /// this report type.
    /// </summary>
    [DllImport("hid.dll", EntryPoint = "HidP_MaxDataListLength", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetMaxDataListLength(HidReportType reportType, [In] byte[] preparsedData);
}
