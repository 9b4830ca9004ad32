using System;
using System.Runtime.InteropServices;

/// <summary>
/// The macOS CoreFoundation calls that the HID matching dictionaries are read with: dictionary
/// count and lookup, string keys, and number values.
/// </summary>
internal static class CoreFoundation
{
    private const string Library = "/System/Library/Frameworks/CoreFoundation.framework/Versions/Current/CoreFoundation";

    /// <summary>
    /// CFNumberType: the C type a CFNumber's value is read as.
    /// </summary>
    internal enum CFNumberType
    {
        Long = 10,
        Double = 13,
    }

    [DllImport(Library, EntryPoint = "CFDictionaryGetCount")]
    private static extern nint CFDictionaryGetCountNative(IntPtr dictionary);

    [DllImport(Library, EntryPoint = "CFDictionaryGetValue")]
    public static extern IntPtr CFDictionaryGetValue(IntPtr dictionary, IntPtr key);

    [DllImport(Library, EntryPoint = "CFNumberGetValue")]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool CFNumberGetValue(IntPtr number, CFNumberType type, out double value);

    [DllImport(Library, EntryPoint = "CFStringCreateWithCharacters", CharSet = CharSet.Unicode)]
    private static extern IntPtr CFStringCreateWithCharacters(IntPtr allocator, string characters, nint length);

    public static int CFDictionaryGetCount(IntPtr dictionary) => (int)CFDictionaryGetCountNative(dictionary);

    /// <summary>
    /// A new CFString (default allocator) holding the text; the caller owns it.
    /// </summary>
    public static IntPtr CreateCFString(string text) => CFStringCreateWithCharacters(IntPtr.Zero, text, text.Length);

    [DllImport(Library, EntryPoint = "CFNumberGetValue")]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool CFNumberGetValue(IntPtr number, CFNumberType type, out long value);

    [DllImport(Library, EntryPoint = "CFArrayGetCount")]
    private static extern nint CFArrayGetCount(IntPtr array);

    [DllImport(Library, EntryPoint = "CFArrayGetValueAtIndex")]
    private static extern IntPtr CFArrayGetValueAtIndex(IntPtr array, nint index);

    [DllImport(Library, EntryPoint = "CFGetTypeID")]
    public static extern IntPtr CFGetTypeID(IntPtr value);

    [DllImport(Library, EntryPoint = "CFRetain")]
    public static extern IntPtr CFRetain(IntPtr value);

    [DllImport(Library, EntryPoint = "CFRelease")]
    public static extern void CFRelease(IntPtr value);

    [DllImport(Library, EntryPoint = "CFStringGetLength")]
    private static extern nint CFStringGetLength(IntPtr text);

    [DllImport(Library, EntryPoint = "CFStringGetCharacters")]
    private static extern void CFStringGetCharacters(IntPtr text, CFRange range, [Out] char[] buffer);

    [DllImport(Library, EntryPoint = "CFRunLoopGetCurrent")]
    public static extern IntPtr CFRunLoopGetCurrent();

    [DllImport(Library, EntryPoint = "CFRunLoopGetMain")]
    public static extern IntPtr CFRunLoopGetMain();

    [DllImport(Library, EntryPoint = "CFMachPortCreateRunLoopSource")]
    public static extern IntPtr CFMachPortCreateRunLoopSource(IntPtr allocator, IntPtr port, IntPtr order);

    [DllImport(Library, EntryPoint = "CFRunLoopAddSource")]
    public static extern void CFRunLoopAddSource(IntPtr runLoop, IntPtr source, IntPtr mode);

    [DllImport(Library, EntryPoint = "CFRunLoopRemoveSource")]
    public static extern void CFRunLoopRemoveSource(IntPtr runLoop, IntPtr source, IntPtr mode);

    private struct CFRange
    {
        public nint Location;
        public nint Length;
    }

    private static IntPtr runLoopDefaultMode;

    /// <summary>
    /// The run loop's default mode (modes are matched by name), made on first use.
    /// </summary>
    public static IntPtr RunLoopDefaultMode
    {
        get
        {
            if (runLoopDefaultMode == IntPtr.Zero)
            {
                runLoopDefaultMode = CreateCFString("kCFRunLoopDefaultMode");
            }
            return runLoopDefaultMode;
        }
    }

    /// <summary>
    /// The number of values in a CFArray.
    /// </summary>
    public static int GetCount(IntPtr array) => (int)CFArrayGetCount(array);

    /// <summary>
    /// The value at the index of a CFArray.
    /// </summary>
    public static IntPtr GetItem(IntPtr array, int index) => CFArrayGetValueAtIndex(array, index);

    /// <summary>
    /// The text of a CFString.
    /// </summary>
    public static string GetString(IntPtr text)
    {
        int length = (int)CFStringGetLength(text);
        char[] buffer = new char[length];
        CFStringGetCharacters(text, new CFRange { Location = 0, Length = length }, buffer);
        return new string(buffer);
    }
}
