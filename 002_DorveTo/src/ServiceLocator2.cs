/// <summary>
/// Hands out the sign-in client's platform: a desktop settings reader that logs through the given
/// logger (which may be null).
/// </summary>
internal static class ServiceLocator2
{
    public static ISettingsReader ResolveSettingsReader(ILogger2 logger)
    {
        return new DesktopSettingsReader(logger);
    }
}
