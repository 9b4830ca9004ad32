/*
 * Exposes one injected IDropboxService3 through IDropboxBrowser by explicit implementation, so
 * these members are reachable only through the interface. Each observable is handed straight
 * through from the service. The two commands call the service synchronously and then return an
 * already completed task.
 */
using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Storage;

internal sealed class DropboxStorageAdapter : IDropboxBrowser
{
    private readonly IDropboxService3 dropboxService;

    public DropboxStorageAdapter(IDropboxService3 dropboxService)
    {
        this.dropboxService = dropboxService;
    }

    IObservable<string> IDropboxBrowser.ObservePath()
    {
        return dropboxService.ObserveAccountName();
    }

    IObservable<string> IDropboxBrowser.ObserveStatus()
    {
        return dropboxService.ObserveStatus();
    }

    /// <summary>
    /// The root maps to the team directory, and the selected entry (below) maps to the personal
    /// directory.
    /// </summary>
    IObservable<DropboxDirectoryInfo> IDropboxBrowser.ObserveRoot()
    {
        return dropboxService.ObserveTeamDirectory();
    }

    IObservable<DropboxDirectoryInfo> IDropboxBrowser.ObserveSelected()
    {
        return dropboxService.ObservePersonalDirectory();
    }

    IObservable<DropboxDirectoryInfo> IDropboxBrowser.ObserveCurrentDirectory()
    {
        return dropboxService.ObserveCurrentDirectory();
    }

    IObservable<DropboxDirectoryInfo> IDropboxBrowser.ObserveParentDirectory()
    {
        return dropboxService.ObserveParentDirectory();
    }

    /// <summary>
    /// The label is stored as the service's last local path; the work ends before returning, so
    /// awaiting callers continue without suspending.
    /// </summary>
    Task IDropboxBrowser.NavigateAsync(string label)
    {
        dropboxService.SetLastLocalPath(label);
        return Task.CompletedTask;
    }

    Task IDropboxBrowser.SetAccount(DropboxAccountType accountType, string value)
    {
        dropboxService.SetAccount(accountType, value);
        return Task.CompletedTask;
    }
}
