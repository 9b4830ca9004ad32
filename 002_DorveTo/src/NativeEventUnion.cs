/*
 * Overlays every native event layout at offset zero so one block of memory can be read as
 * whichever event its leading Type field names. ToString picks the matching view for three event
 * kinds and renders it through FormatFields, which reflects over the boxed struct; every other
 * kind prints only its enum name.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
internal struct NativeEventUnion
{
    /// <summary>
    /// Every field starts at byte zero, so the struct is as large as its biggest member and writing
    /// any one field overwrites the others, including Type; only the member matching Type holds
    /// meaningful data.
    /// </summary>
    [FieldOffset(0)]
    public NativeEventType Type;
    [FieldOffset(0)]
    public NativeWindowInfo7 KeyEvent;
    [FieldOffset(0)]
    public NativeSurfaceInfo SurfaceEvent;
    [FieldOffset(0)]
    public NativeMotionEvent MotionEvent;
    [FieldOffset(0)]
    public NativeSnapshot SnapshotEvent;
    [FieldOffset(0)]
    public NativeFocusEvent FocusEvent;
    [FieldOffset(0)]
    public NativeWindowInfo3 WindowInfoEvent;
    [FieldOffset(0)]
    public NativeFontInfo FontEvent;
    [FieldOffset(0)]
    public NativeNoExposeEvent NoExposeEvent;
    [FieldOffset(0)]
    public NativeStats StatsEvent;
    [FieldOffset(0)]
    public BufferState BufferEvent;
    [FieldOffset(0)]
    public NativeDestroyWindowEvent DestroyWindowEvent;
    [FieldOffset(0)]
    public NativeHandleInfo3 UnmapEvent;
    [FieldOffset(0)]
    public NativeFrameInfo FrameEvent;
    [FieldOffset(0)]
    public NativeMapRequestEvent MapRequestEvent;
    [FieldOffset(0)]
    public PointerRecord ReparentEvent;
    [FieldOffset(0)]
    public NativeGravityEvent GravityEvent;
    [FieldOffset(0)]
    public SurfaceInfo ConfigureEvent;
    [FieldOffset(0)]
    public TimedPointer ConfigureRequestEvent;
    [FieldOffset(0)]
    public NativeRect ResizeRequestEvent;
    [FieldOffset(0)]
    public NativeSurfaceInfo3 CirculateEvent;
    [FieldOffset(0)]
    public NativeCirculateRequestEvent CirculateRequestEvent;
    [FieldOffset(0)]
    public VersionedRecord SelectionClearEvent;
    [FieldOffset(0)]
    public NativeRegion PropertyEvent;
    [FieldOffset(0)]
    public NativeWindowInfo2 WindowInfo2Event;
    [FieldOffset(0)]
    public NativeCallbackTable SelectionEvent;
    [FieldOffset(0)]
    public DeviceContextInfo ColormapEvent;
    [FieldOffset(0)]
    public BufferDescriptor ClientMessageEvent;
    [FieldOffset(0)]
    public NativeBufferState NativeBufferEvent;
    [FieldOffset(0)]
    public NativeCellInfo CellEvent;
    [FieldOffset(0)]
    public NativeErrorEvent ErrorEvent;
    [FieldOffset(0)]
    public RenderState RenderEvent;
    [FieldOffset(0)]
    public NativeHandleInfo2 GenericEvent;
    [FieldOffset(0)]
    public NativeWindowInfo5 WindowInfo5Event;
    [FieldOffset(0)]
    public NativeBlock2 TrailingEvent;

    public override string ToString()
    {
        switch (Type)
        {
            case NativeEventType.ConfigureNotify:
                return FormatFields(ConfigureEvent);
            case NativeEventType.ResizeRequest:
                return FormatFields(ResizeRequestEvent);
            case NativeEventType.PropertyNotify:
                return FormatFields(PropertyEvent);
            default:
                return Type.ToString();
        }
    }

    /// <summary>
    /// Builds the type name, an opening delimiter, name and value pairs and a closing delimiter;
    /// for a struct with fields a = 1 and b = 2 the body is a, separator, 1, joiner, b, separator,
    /// 2, in the order GetFields returns them.
    /// </summary>
    public static string FormatFields(object value)
    {
        string fields = string.Empty;
        Type type = value.GetType();
        // Static and non-public fields are included, so the text also shows private and shared
        // state of the struct.
        FieldInfo[] infos = type.GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        for (int i = 0; i < infos.Length; i++)
        {
            // The joiner goes only between entries: the first pass sees an empty string and adds
            // none.
            if (fields != string.Empty)
            {
                fields += StringResolver.ResolveString(-1973322092);
            }
            object fieldValue = infos[i].GetValue(value);
            // A null field value is written as a fixed resolved string instead of calling ToString
            // on it.
            fields = fields + infos[i].Name + StringResolver.ResolveString(-1973357054) + (fieldValue == null ? StringResolver.ResolveString(-1973088973) : fieldValue.ToString());
        }
        return type.Name + StringResolver.ResolveString(-1973088572) + fields + StringResolver.ResolveString(-1973322067);
    }
}
