/// <summary>
/// Dropbox account and folder state. Getters return the account name and id, the root and team
/// paths, folder names, root full names, and the last local and remote paths. Observables publish
/// the account name, the team, personal, current and parent directories, and status.
/// </summary>
internal interface IDropboxService3 {
    string GetAccountName();
    string GetDropboxRootPath();
    string GetDropboxTeamPath();
    string GetAccountId();
    string GetTeamFolderName();
    string GetPersonalFolderName();
    string GetTeamRootFullName();
    string GetPersonalRootFullName();
    string GetLastLocalPath();
    string GetLastRemotePath();
    System.IObservable<string> ObserveAccountName();
    System.IObservable<DorveTo.Core.Common.Domain.Storage.DropboxDirectoryInfo> ObserveTeamDirectory();
    System.IObservable<DorveTo.Core.Common.Domain.Storage.DropboxDirectoryInfo> ObservePersonalDirectory();
    System.IObservable<string> ObserveStatus();
    System.IObservable<DorveTo.Core.Common.Domain.Storage.DropboxDirectoryInfo> ObserveCurrentDirectory();
    System.IObservable<DorveTo.Core.Common.Domain.Storage.DropboxDirectoryInfo> ObserveParentDirectory();
    /// <summary>
    /// Checks a path, for a specific product or for none when product is null, returning a
    /// ValidatedResponse rather than a bool.
    /// </summary>
    DorveTo.Core.Common.Toolkit.Validation.ValidatedResponse ValidatePath(string path, System.Nullable<DorveTo.Core.Common.Domain.ProductVersion.Product> product);
    void SetAccount(DorveTo.Core.Common.Domain.Storage.DropboxAccountType accountType, string path);
    /// <summary>
    /// Setters that pair with the getters above for the last paths, folder names and personal root
    /// full name.
    /// </summary>
    void SetLastLocalPath(string path);
    void SetLastRemotePath(string path);
    void SetTeamFolderName(string name);
    void SetPersonalFolderName(string name);
    void SetPersonalRootFullName(string path);
    /// <summary>
    /// Remembers the local shared (team) folder in the settings.
    /// </summary>
    void SetLocalSharedFolderPath(string path);
    string GetDocumentsFolder();
}
