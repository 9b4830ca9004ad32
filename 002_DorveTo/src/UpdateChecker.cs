/*
 * Drives an external updater executable, placed next to the application, to check for, offer and
 * start product updates. The check starts on a background task in the constructor. Both entry
 * points await that same task, so the updater is queried once. ConfirmAsync also launches a
 * background update whenever no interactive update was started.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using DorveTo.Core.Resources.L10N.Biz;

internal sealed class UpdateChecker : IRetryRunner, IRetryPolicy
{
    /// <summary>
    /// Only the file name of the resolved string is kept, so the updater is always looked up in the
    /// application's base directory.
    /// </summary>
    private static readonly string UpdaterPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(StringResolver.ResolveString(-1973055922)));

    private readonly IFileDialogService dialogService;
    private readonly Task<bool> updateCheck;

    public UpdateChecker(IFileDialogService dialogService)
    {
        this.dialogService = dialogService;
        // Started eagerly so the result is usually ready when either method awaits it; an
        // exception from the check surfaces at those awaits.
        this.updateCheck = Task.Run(() => CheckForUpdate());
    }

    private bool IsUpdateAvailable { get; set; }

    async Task<bool> IRetryRunner.TryAcquire() => await this.updateCheck;

    async Task IRetryRunner.RunWithRetry(Func<Func<bool>, Task<bool>> runUpdate)
    {
        this.IsUpdateAvailable = await this.updateCheck;
        if (!this.IsUpdateAvailable)
            return;

        var message = ProductUpdateResources.ProductUpdateInfoMessagePart1 + Environment.NewLine + Environment.NewLine
                      + ProductUpdateResources.ProductUpdateInfoMessagePart2 + Environment.NewLine + Environment.NewLine;

        if (await this.dialogService.ConfirmOverwriteAsync(message, ProductUpdateResources.ProductUpdateInfoCaption))
            await runUpdate(this.StartUpdater);
    }

    async Task IRetryPolicy.ConfirmAsync(Func<Func<bool>, Task<bool>> runUpdate)
    {
        this.IsUpdateAvailable = await this.updateCheck;

        var startInBackground = true;
        if (this.IsUpdateAvailable
            && await this.dialogService.ConfirmOverwriteAsync(
                string.Format(ProductUpdateResources.NewerVersionAvailableMessage, Environment.NewLine),
                ProductUpdateResources.NewerVersionAvailableCaption))
        {
            // If runUpdate reports false, the background update is started instead.
            startInBackground = !await runUpdate(this.StartUpdater);
        }

        if (startInBackground)
            StartBackgroundUpdate();
    }

    private static bool CheckForUpdate()
    {
        var isUpdateAvailable = false;
        var process = Process.Start(new ProcessStartInfo(UpdaterPath)
        {
            Arguments = StringResolver.ResolveString(-1973055889),
            UseShellExecute = false,
            CreateNoWindow = true
        });

        if (process != null)
        {
            process.WaitForExit();
            // Exit code 0 is read as an update being available; a null process counts as none.
            isUpdateAvailable = process.ExitCode == 0;
        }

        return isUpdateAvailable;
    }

    private static void StartBackgroundUpdate()
    {
        Process.Start(new ProcessStartInfo(UpdaterPath)
        {
            Arguments = StringResolver.ResolveString(-1973055986),
            UseShellExecute = false,
            CreateNoWindow = true
        });
    }

    private bool StartUpdater()
    {
        var startInfo = new ProcessStartInfo(UpdaterPath)
        {
            Arguments = StringResolver.ResolveString(-1973055939),
            UseShellExecute = false,
            CreateNoWindow = true
        };

        try
        {
            Process.Start(startInfo);
            return true;
        }
        catch
        {
            return false;
        }
    }
}
