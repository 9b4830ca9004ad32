/// <summary>
/// Dropbox browsing for a product. Observables publish names, lists of folder, file, image and
/// model entries, status and error text, and the root, team, personal and current paths, while the
/// methods act on paths or entries.
/// </summary>
internal interface IProductCatalog {
    /// <summary>
    /// Names arrive as an IEnumerable of strings, while the entry streams emit concrete List
    /// instances.
    /// </summary>
    System.IObservable<System.Collections.Generic.IEnumerable<string>> ObserveNames();
    System.IObservable<System.Collections.Generic.List<DropboxEntry>> ObserveFolders();
    System.IObservable<System.Collections.Generic.List<DropboxEntry>> ObserveFiles();
    System.IObservable<System.Collections.Generic.List<DropboxEntry>> ObserveImages();
    System.IObservable<System.Collections.Generic.List<DropboxEntry>> ObserveModels();
    System.IObservable<string> ObserveStatus();
    System.IObservable<string> ObserveError();
    System.IObservable<string> ObserveRootPath();
    System.IObservable<string> ObserveTeamPath();
    System.IObservable<string> ObservePersonalPath();
    System.IObservable<string> ObserveCurrentPath();
    /// <summary>
    /// SelectFolder and OpenFolder take only a path, with no product.
    /// </summary>
    void SelectFolder(string path);
    void OpenFolder(string path);
    /// <summary>
    /// Upload, Download, Delete and Rename each pair one path with a required Product, unlike the
    /// folder methods above.
    /// </summary>
    void Upload(string path, DorveTo.Core.Common.Domain.ProductVersion.Product product);
    void Download(string path, DorveTo.Core.Common.Domain.ProductVersion.Product product);
    void Delete(string path, DorveTo.Core.Common.Domain.ProductVersion.Product product);
    void Rename(string path, DorveTo.Core.Common.Domain.ProductVersion.Product product);
    /// <summary>
    /// Batch forms of upload and download, taking any enumerable of DropboxEntry values with one
    /// Product for all of them.
    /// </summary>
    void UploadEntries(System.Collections.Generic.IEnumerable<DropboxEntry> entries, DorveTo.Core.Common.Domain.ProductVersion.Product product);
    void DownloadEntries(System.Collections.Generic.IEnumerable<DropboxEntry> entries, DorveTo.Core.Common.Domain.ProductVersion.Product product);
    /// <summary>
    /// The Dropbox folder of the current team or personal project, and the folder chosen for the
    /// team or personal account, each relative to its Dropbox root and kept for the product.
    /// </summary>
    void SetCurrentTeamProjectPath(string path, DorveTo.Core.Common.Domain.ProductVersion.Product product);
    void SetCurrentPersonalProjectPath(string path, DorveTo.Core.Common.Domain.ProductVersion.Product product);
    void SaveTeamRelativePath(string path, DorveTo.Core.Common.Domain.ProductVersion.Product product);
    void SavePersonalRelativePath(string path, DorveTo.Core.Common.Domain.ProductVersion.Product product);
}
