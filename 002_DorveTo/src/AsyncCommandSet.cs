using System;
using System.Diagnostics;
using System.Threading.Tasks;

/// <summary>
/// The help and support pages that the help buttons (HelpViewModel, through InterceptedService)
/// and the graphics settings' support link open, each in the default browser. The pages sit under
/// the address that the setting DORVETO_HELP_PORTAL names, by default this machine's; a command
/// that no button names opens the page named after it.
/// </summary>
internal sealed class AsyncCommandSet : IAsyncCommands2
{
    public const string PortalSetting = "DORVETO_HELP_PORTAL";

    public Task StartAsync() => OpenPage("start");

    public Task StopAsync() => OpenPage("stop");

    public Task PauseAsync() => OpenPage("pause");

    public Task ResumeAsync() => OpenPage("resume");

    public Task RefreshAsync() => OpenPage("refresh");

    public Task LoadAsync() => OpenPage("load");

    public Task SaveAsync() => OpenPage("save");

    /// <summary>The graphics card support page.</summary>
    public Task ResetAsync() => OpenPage("graphics-card-support");

    /// <summary>The command line interface.</summary>
    public Task OpenAsync() => OpenPage("command-line-interface");

    /// <summary>The software licence.</summary>
    public Task ReadPointsAsync() => OpenPage("software-license");

    /// <summary>Getting started.</summary>
    public Task ExportAsync() => OpenPage("getting-started");

    /// <summary>Viewing in split screen.</summary>
    public Task ImportAsync() => OpenPage("viewing-split-screen");

    /// <summary>Viewing tiles.</summary>
    public Task CloseAsync() => OpenPage("viewing-tiles");

    private static Task OpenPage(string page)
    {
        string portal = Environment.GetEnvironmentVariable(PortalSetting);
        if (string.IsNullOrEmpty(portal))
        {
            portal = "http://localhost/help/";
        }
        Process.Start(new ProcessStartInfo(new Uri(new Uri(portal), page).ToString()) { UseShellExecute = true });
        return Task.CompletedTask;
    }
}
