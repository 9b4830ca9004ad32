using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ProductVersion;
using DorveTo.Core.Resources;

/// <summary>
/// A class that helps with determining the version of the app,
/// and any updates.
/// </summary>
internal sealed class VersionWatcher : IAppVersionSource
{
  /// <summary>
  /// The request starts here; until it completes, or if it fails, GetAppVersion returns
  /// AppVersion.Idle.
  /// </summary>
  private readonly IObservable<AppVersion> latestVersionObservable;

  public VersionWatcher()
  {
    var src = GetLatestVersionFromPackageAsync().ToObservable();
    src.Subscribe(av => currentAppVersion = av);
    // Replay(1) hands later subscribers the one result without sending a new request.
    latestVersionObservable = src.Replay(1).RefCount();
  }

  private static readonly string PackageName = "DorveTo";

  /// <summary>
  /// The address of the page that lists the package's versions. It is set to this machine, so the
  /// version check reaches no other host.
  /// </summary>
  internal static string PackageFeedUrl { get; set; } = "http://localhost/package/";
  private AppVersion currentAppVersion = AppVersion.Idle;

  AppVersion IAppVersionSource.GetAppVersion() => currentAppVersion;

  IObservable<AppVersion> IAppVersionSource.ObserveAppVersion() => GetLatestVersionAsync();

  private IObservable<AppVersion> GetLatestVersionAsync()
    => latestVersionObservable;

  private static async Task<AppVersion> GetLatestVersionFromPackageAsync()
  {
    // Idle from the first pattern means no match or a failure, so the second pattern is tried.
    var latestVersion = await GetLatestVersionFromUrl(PackageName, "https://www.nuget.org/packages/{0}/");
    if (latestVersion == AppVersion.Idle)
    {
      latestVersion = await GetLatestVersionFromUrl(PackageName, "https://chocolatey.org/packages/{0}");
    }

    return latestVersion;
  }

  private static async Task<AppVersion> GetLatestVersionFromUrl(string package, string urlPattern)
  {
    try
    {
      var client = new HttpClient();
      // Both calls fetch the same page; only the pattern searched for in it differs.
      var url = PackageFeedUrl + package;
      var html = await client.GetStringAsync(url);
      var searchPattern = string.Format(urlPattern, @"(\d+\.\d+\.\d+)");
      var matches = Regex.Matches(html, searchPattern);
      if (matches.Count > 0)
      {
        return new AppVersion(matches[0].Groups[1].Value);
      }
    }
    catch
    {
      // ignored
    }

    return AppVersion.Idle;
  }
}
