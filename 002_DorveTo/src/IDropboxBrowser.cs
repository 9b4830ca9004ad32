/// <summary>
/// Browses Dropbox folders. Observables publish the current path, the root, selected, current and
/// parent directories, and a status string. NavigateAsync moves to a path, and SetAccount switches
/// the account type along with a path.
/// </summary>
internal interface IDropboxBrowser {
    System.IObservable<string> ObservePath();
    System.IObservable<DorveTo.Core.Common.Domain.Storage.DropboxDirectoryInfo> ObserveRoot();
    System.IObservable<DorveTo.Core.Common.Domain.Storage.DropboxDirectoryInfo> ObserveSelected();
    System.IObservable<string> ObserveStatus();
    System.IObservable<DorveTo.Core.Common.Domain.Storage.DropboxDirectoryInfo> ObserveCurrentDirectory();
    System.IObservable<DorveTo.Core.Common.Domain.Storage.DropboxDirectoryInfo> ObserveParentDirectory();
    System.Threading.Tasks.Task NavigateAsync(string path);
    System.Threading.Tasks.Task SetAccount(DorveTo.Core.Common.Domain.Storage.DropboxAccountType accountType, string path);
}
