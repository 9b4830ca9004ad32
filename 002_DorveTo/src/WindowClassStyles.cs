using System;

/// <summary>
/// The class styles of a registered window class (a 32-bit flag field of the native struct).
/// </summary>
[Flags]
internal enum WindowClassStyles : uint
{
}
