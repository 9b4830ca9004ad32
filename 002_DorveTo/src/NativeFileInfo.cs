/// <summary>
/// Struct with sequential layout for passing file data to native code, with fixed-size inline
/// character buffers for the path and the name; CharSet.Auto selects the character width.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
struct NativeFileInfo {
    public nint Handle;
    public int Id;
    public uint Flags;
    /// <summary>
    /// ByValTStr embeds 260 characters inline, and the terminating null counts toward that size, so
    /// a longer path does not fit.
    /// </summary>
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 260)]
    public string Path;
    /// <summary>
    /// The name gets 80 characters inline, terminator included.
    /// </summary>
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 80)]
    public string Name;
}
