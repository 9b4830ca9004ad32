using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.Storage;

/// <summary>
/// Opens, saves and closes the active project.
/// </summary>
internal interface Cache2
{
    Task<OpenResponse> OpenProjectAsync(string localFileFullName);

    /// <summary>
    /// Runs the registered checks before the project closes; true when one of them cancelled the
    /// close, false when the project was released (or none was open).
    /// </summary>
    Task<bool> CanCloseAsync();

    /// <summary>
    /// A check returns true to cancel the close.
    /// </summary>
    void RegisterBeforeCloseCheck(Func<Task<bool>> beforeCloseCheck);

    Task<SaveResponse> SaveCurrentProjectAsync();

    SaveResponse SaveProjectWithValidation(ProjectStorageInfo projectStorageInfo, object document);

    Task<SaveResponse> SaveProjectAsync(ProjectStorageInfo projectStorageInfo);
}
