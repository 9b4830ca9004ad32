using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

/// <summary>
/// Declarations of the Windows web browser control's COM interfaces and structures that the
/// embedded sign-in browser (WebBrowserHost) implements or receives, in the Windows SDK's layout:
/// IDocHostUIHandler with its methods in table order, the DWebBrowserEvents2 events it listens to,
/// and the interfaces and structures those pass through untouched.
/// </summary>
internal static class BrowserInterop
{
    /// <summary>
    /// IDocHostUIHandler. The methods keep the names WebBrowserHost gives them; the order is the
    /// interface's: ShowContextMenu, GetHostInfo, ShowUI, HideUI, UpdateUI, EnableModeless,
    /// OnDocWindowActivate, OnFrameWindowActivate, ResizeBorder, TranslateAccelerator,
    /// GetOptionKeyPath, GetDropTarget, GetExternal, TranslateUrl, FilterDataObject.
    /// </summary>
    [ComImport]
    [Guid("BD3F23C0-D43E-11CF-893B-00AA00BDCE1A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDocHostUiHandler
    {
        [PreserveSig]
        int QueryKeyboardHandled(int commandId, [In] KeyboardStateInfo state, [MarshalAs(UnmanagedType.IUnknown)] object input, [MarshalAs(UnmanagedType.IDispatch)] object output);

        [PreserveSig]
        int GetHostInfo([In, Out] DocHostInfo info);

        [PreserveSig]
        int HandleTranslateAccelerator(int id, UiCommandGroup group, CommandTarget target, HostInfoHandle hostInfo, DocumentWindowRef window);

        [PreserveSig]
        int HideUi();

        [PreserveSig]
        int ResetState();

        [PreserveSig]
        int EnableModeless(bool enable);

        [PreserveSig]
        int ShowContextMenu(bool activate);

        [PreserveSig]
        int UpdateUi(bool update);

        [PreserveSig]
        int ResizeBorder([In] ShowDialogOptions options, DocumentWindowRef window, bool frameWindow);

        [PreserveSig]
        int TranslateAcceleratorShortcut(ref KeyMessage message, ref Guid group, int commandId);

        [PreserveSig]
        int ShowMessageUi([Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeConst = 1)] string[] text, int type);

        [PreserveSig]
        int GetDropTarget(DataObjectRef dropTarget, out DataObjectRef result);

        [PreserveSig]
        int GetExternalObject([MarshalAs(UnmanagedType.IDispatch)] out object external);

        [PreserveSig]
        int GetOverrideKeyPath(int reserved, [MarshalAs(UnmanagedType.LPWStr)] string key, [MarshalAs(UnmanagedType.LPWStr)] out string path);

        [PreserveSig]
        int TranslateDataObject(IDataObject dataObject, out IDataObject result);
    }

    /// <summary>
    /// DWebBrowserEvents2, bound through IDispatch: the two events the sign-in browser acts on.
    /// </summary>
    [ComImport]
    [Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    internal interface IWebBrowserEvents
    {
        [DispId(250)]
        void BeforeNavigate2([MarshalAs(UnmanagedType.IDispatch)] object browserObject, ref object url, ref object flags, ref object targetFrame, ref object postData, ref object headers, ref bool cancel);

        [DispId(271)]
        void NavigateError([MarshalAs(UnmanagedType.IDispatch)] object browserObject, ref object url, ref object frame, ref object statusCode, ref bool cancel);
    }

    /// <summary>IDropTarget, passed through.</summary>
    [ComImport]
    [Guid("00000122-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface DataObjectRef
    {
    }

    /// <summary>IOleInPlaceUIWindow, passed through.</summary>
    [ComImport]
    [Guid("00000115-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface DocumentWindowRef
    {
    }

    /// <summary>IOleInPlaceFrame, passed through.</summary>
    [ComImport]
    [Guid("00000116-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface HostInfoHandle
    {
    }

    /// <summary>IOleInPlaceActiveObject, passed through.</summary>
    [ComImport]
    [Guid("00000117-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface UiCommandGroup
    {
    }

    /// <summary>DOCHOSTUIINFO: the host's UI flags, filled in by the host.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal sealed class DocHostInfo
    {
        public int cbSize;
        public int dwFlags;
        public int dwDoubleClick;
        public IntPtr pchHostCss;
        public IntPtr pchHostNS;
    }

    /// <summary>POINT: where a context menu opens.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal sealed class KeyboardStateInfo
    {
        public int x;
        public int y;
    }

    /// <summary>RECT: the border to resize.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal sealed class ShowDialogOptions
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>MSG: a window message; tWhat is the message, tKeyCode its wParam.</summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct KeyMessage
    {
        public IntPtr hwnd;
        public int tWhat;
        public IntPtr tKeyCode;
        public IntPtr lParam;
        public int time;
        public int x;
        public int y;
    }
}
