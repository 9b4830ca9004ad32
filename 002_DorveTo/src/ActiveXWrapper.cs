using System.Runtime.InteropServices;

/// <summary>
/// Declaration of the Windows web browser control's automation interface (IWebBrowser2), bound
/// through IDispatch, with only the member the sign-in dialog reads: the loaded document (DISPID 203).
/// </summary>
[ComImport]
[Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
internal interface ActiveXWrapper
{
    [DispId(203)]
    object Document { get; }
}
