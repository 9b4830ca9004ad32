using System;
using System.Runtime.InteropServices;

internal sealed class KeyboardNative
{
    [DllImport("libX11", EntryPoint = "XkbFreeKeyboard")]
    internal static extern unsafe void XkbFreeKeyboard(NativeThreadInfo* p0,
                                                       int p1,
                                                       bool p2);

    [DllImport("libX11", EntryPoint = "XkbAllocKeyboard")]
    internal static extern unsafe NativeThreadInfo* XkbAllocKeyboard(IntPtr p0);

    [DllImport("libX11", EntryPoint = "XkbGetKeyboard")]
    internal static extern IntPtr XkbGetKeyboard(IntPtr p0,
                                                 MapComponents p1,
                                                 int p2);

    [DllImport("libX11", EntryPoint = "XkbGetMap")]
    internal static extern IntPtr XkbGetMap(IntPtr p0,
                                            MapComponents p1,
                                            int p2);

    [DllImport("libX11", EntryPoint = "XkbGetNames")]
    internal static extern unsafe IntPtr XkbGetNames(IntPtr p0,
                                                     NameComponents p1,
                                                     NativeThreadInfo* p2);

    [DllImport("libX11", EntryPoint = "XkbKeycodeToKeysym")]
    internal static extern KeySym XkbKeycodeToKeysym(IntPtr p0,
                                                     int p1,
                                                     int p2,
                                                     int p3);
    
    [DllImport("libX11", EntryPoint = "XkbQueryExtension")]
    internal static extern bool XkbQueryExtension(IntPtr p0,
                                                  out int p1,
                                                  out int p2,
                                                  out int p3,
                                                  ref int p4,
                                                  ref int p5);

    [DllImport("libX11", EntryPoint = "XkbSetDetectableAutoRepeat")]
    internal static extern bool XkbSetDetectableAutoRepeat(IntPtr p0,
                                                           bool p1,
                                                           out bool p2);

    internal static bool IsXkbAvailable(IntPtr display)
    {
        int major = 1;
        int minor = 0;
        bool result = XkbQueryExtension(display,
                                        out int p1,
                                        out int p2,
                                        out int p3,
                                        ref major,
                                        ref minor);
        return result;
    }
}

internal sealed class StringHasher2
{
    internal static UInt32 ComputeFnv1a(string str)
    {
        UInt32 hash = 0;

        if (str != null)
        {
            hash = 2166136261;
            for (int i = 0; i < str.Length; ++i)
            {
                char c = str[i];
                hash = (UInt32)(c ^ hash) * ((1U << 24) + (1U << 8) + (1U << 7) + (1U << 4) + (1U << 1) + 1U);
            } 
        }

        return hash;
    }
}
