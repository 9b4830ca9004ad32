/// <summary>
/// The window messages that the raw-input device layer handles, with the Win32 message numbers.
/// </summary>
internal enum Handle : uint
{
    INPUT = 0x00FF,
    DEVICECHANGE = 0x0219
}
