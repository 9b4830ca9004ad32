using System.IO;

/// <summary>
/// Where the configuration and settings files live: under the common data folder, each in the
/// folder of the same name that the old layout under the user's base folder used. The folder is
/// made when it is missing, so a file can be copied there.
/// </summary>
internal static class PathProvider
{
    public static string GetConfigFilePath()
    {
        string folder = PathHelper.EnsureFolder(Path.Combine(AppPaths.GetCommonDataPath(), StringResolver.ResolveString(-1973039179)));
        return Path.Combine(folder, SettingsMigrator.GetConfigFileName());
    }

    public static string GetSettingsFilePath()
    {
        string folder = PathHelper.EnsureFolder(Path.Combine(AppPaths.GetCommonDataPath(), StringResolver.ResolveString(-1973039175)));
        return Path.Combine(folder, SettingsMigrator.GetSettingsFileName());
    }

    /// <summary>
    /// The folder of the per-user identity settings: the user's data folder, made when missing.
    /// </summary>
    public static string GetCacheFilePath()
    {
        return AppPaths.GetDataPath();
    }
}
