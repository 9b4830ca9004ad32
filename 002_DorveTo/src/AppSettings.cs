/// <summary>
/// The environment that the settings are read for; the default is the released program.
/// </summary>
internal enum AppSettings
{
    Production,
    Development,
    Testing
}
