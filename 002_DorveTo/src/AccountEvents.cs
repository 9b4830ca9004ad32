/// <summary>
/// Exposes two observable project streams: read-only lists of ProjectInfo, and openable Dropbox
/// project DTOs. Alongside them are commands that take the same path and Product pair: register,
/// unregister, pin, unpin, rename and delete. ClearRecent, RefreshCatalog and
/// RefreshDropboxProjects take no arguments. Every command returns void, so callers get no direct
/// result from any of them.
/// </summary>
internal interface AccountEvents
{
    System.IObservable<System.Collections.Generic.IReadOnlyList<DorveTo.Core.Common.Domain.Storage.ProjectInfo>> ObserveProjects2();
    System.IObservable<DorveTo.Core.Common.Domain.Project.OpenableDropboxProjectsDto> ObserveDropboxProjects();
    void RegisterProject(
        string path,
        DorveTo.Core.Common.Domain.ProductVersion.Product product);
    void UnregisterProject(
        string path,
        DorveTo.Core.Common.Domain.ProductVersion.Product product);
    void PinProject(
        string path,
        DorveTo.Core.Common.Domain.ProductVersion.Product product);
    void UnpinProject(
        string path,
        DorveTo.Core.Common.Domain.ProductVersion.Product product);
    void RenameProject(
        string path,
        DorveTo.Core.Common.Domain.ProductVersion.Product product);
    void DeleteProject(
        string path,
        DorveTo.Core.Common.Domain.ProductVersion.Product product);
    void ClearRecent();
    void RefreshCatalog();
    void RefreshDropboxProjects();
}
