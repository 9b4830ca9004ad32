/// <summary>
/// How much a step runner writes: the settings store picks it from the app's settings
/// (development, testing, or else warnings only).
/// </summary>
internal enum LogLevel2
{
    Debug,
    Info,
    Warning
}
