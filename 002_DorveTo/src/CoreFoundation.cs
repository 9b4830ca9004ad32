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
}
