/// <summary>
/// Native window description: handles, minimum and maximum sizes, style, visibility and enabled
/// flags, and context and user data pointers.
/// </summary>
internal struct NativeWindowInfo6 {
    public nint Window;
    public nint Parent;
    public nint Owner;
    public nint Instance;
    public Size2 MinSize;
    public Size2 MaxSize;
    public int Style;
    public nint Menu;
    public nint Icon;
    public bool IsVisible;
    public nint Cursor;
    public nint Background;
    public bool IsEnabled;
    public nint Context;
    public nint UserData;
}
