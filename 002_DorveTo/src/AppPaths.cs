/*
 * Works out and caches application folder paths: a per-user base folder under roaming
 * ApplicationData named by this assembly's company attribute, subfolders beneath it, a
 * machine-wide folder under CommonApplicationData, and a folder per product version. GetDataPath
 * prefers a hosting-mapped path and otherwise falls back to GetRootPath, while GetVersionedPath
 * joins the root path with the entry assembly's product version. Most results are computed on
 * first call and then kept in static fields, and OverrideFolder can replace the cached data path
 * for a scope.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Web.Hosting;

internal static class AppPaths
{
    private static string dataPath;
    /// <summary>
    /// Built once, on the first Value read; indexing [0] throws when this assembly has no company
    /// attribute.
    /// </summary>
    private static readonly Lazy<string> baseFolder;
    private static string versionedPath;
    private static string commonDataPath;
    private static string productVersion;
    private static Assembly entryAssembly;

    static AppPaths()
    {
        baseFolder = new Lazy<string>(() =>
        {
            Assembly assembly = typeof(AppPaths).Assembly;
            AssemblyCompanyAttribute company = (AssemblyCompanyAttribute)assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0];
            _ = (AssemblyProductAttribute)assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0];
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), company.Company);
        });
    }

    public static string GetDataPath()
    {
        if (dataPath == null)
        {
            // When the mapped path is null, GetRootPath is used instead; whatever EnsureFolder
            // returns is cached, so neither step runs again.
            dataPath = PathHelper.EnsureFolder(HostingEnvironment.MapPath(StringResolver.ResolveString(-1973036359)) ?? GetRootPath());
        }
        return dataPath;
    }

    public static string GetCommonDataPath()
    {
        if (commonDataPath == null)
        {
            commonDataPath = PathHelper.EnsureFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), StringResolver.ResolveString(-1973028474)));
        }
        return commonDataPath;
    }

    public static string GetRootPath()
    {
        return Path.Combine(baseFolder.Value, StringResolver.ResolveString(-1973036458));
    }

    public static string GetSecondaryPath()
    {
        return Path.Combine(baseFolder.Value, StringResolver.ResolveString(-1973036449));
    }

    public static string GetTertiaryPath()
    {
        return Path.Combine(baseFolder.Value, StringResolver.ResolveString(-1973036444));
    }

    public static string GetBaseFolder()
    {
        return baseFolder.Value;
    }

    public static string GetVersionedPath()
    {
        if (versionedPath == null)
        {
            GetEntryAssembly();
            string version = GetProductVersion();
            // For example, ProductVersion "2.1.0" makes "2.1.0" the last segment under the root
            // path.
            versionedPath = Path.Combine(GetRootPath(), version);
        }
        return versionedPath;
    }

    public static string GetProductVersion()
    {
        if (productVersion == null)
        {
            // Read from the entry assembly file's version resource, not from this assembly's
            // attributes.
            productVersion = FileVersionInfo.GetVersionInfo(GetEntryAssembly().Location).ProductVersion;
        }
        return productVersion;
    }

    public static string GetProductName()
    {
        // Not cached, so the attribute is read on every call.
        return ((AssemblyProductAttribute)GetEntryAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
    }

    internal static IDisposable OverrideFolder(string folder)
    {
        // GetDataPath only computes when dataPath is null, so a non-null override comes back
        // unchanged and skips EnsureFolder.
        return new ScopedValue<string>(() => dataPath, value => dataPath = value, folder);
    }

    private static Assembly GetEntryAssembly()
    {
        if (entryAssembly == null)
        {
            entryAssembly = Assembly.GetEntryAssembly();
        }
        return entryAssembly;
    }
}
