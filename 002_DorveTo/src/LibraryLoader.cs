using System;
using System.Runtime.InteropServices;

/// <summary>
/// The macOS dyld calls that load a library image and find a symbol's address in it.
/// </summary>
internal static class LibraryLoader
{
    private const string Library = "/usr/lib/libSystem.dylib";

    [DllImport(Library, EntryPoint = "NSAddImage")]
    public static extern IntPtr AddImage(string path, NativeAtomType options);

    [DllImport(Library, EntryPoint = "NSLookupSymbolInImage")]
    public static extern IntPtr LookupSymbol(IntPtr image, IntPtr name, SymbolFlag options);

    [DllImport(Library, EntryPoint = "NSAddressOfSymbol")]
    public static extern IntPtr AddressOfSymbol(IntPtr symbol);
}
