using System;

/// <summary>
/// How ChangeDisplaySettingsEx applies a mode; FullScreen makes the change temporary, for a
/// full-screen window.
/// </summary>
[Flags]
internal enum DisplayChangeFlags
{
    FullScreen = 0x00000004,
}
