/// <summary>
/// The native window events that a window record (ComObject) asks for, as the display's event
/// mask; the code keeps it and hands it on without reading it.
/// </summary>
[System.Flags]
internal enum ComInfo
{
}
