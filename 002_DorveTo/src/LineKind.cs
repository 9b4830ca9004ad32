/// <summary>
/// The mouse button of a native button event, numbered from 1 as the event record gives it.
/// </summary>
internal enum LineKind : byte
{
    Button1 = 1,
    Button2 = 2,
    Button3 = 3,
    Button4 = 4,
    Button5 = 5
}
