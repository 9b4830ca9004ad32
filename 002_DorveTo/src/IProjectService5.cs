using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.ProductVersion;
using DorveTo.Core.Common.Domain.Storage;

/// <summary>
/// The project commands of the backstage: the project's title and state, open, save and save as,
/// the file and folder choices that go with them, and the recent list.
/// </summary>
internal interface IProjectService5
{
    IObservable<string> ProjectNameStream();
    IObservable<bool> IsProjectDirtyStream();
    IObservable<bool> CanSaveStream();
    IObservable<string> StatusTextStream();
    Task<OpenResponse> OpenFromStorage(ProjectStorageInfo projectStorageInfo);
    Task<OpenResponse> OpenFromPath(string localFileFullName);
    Task<SaveResponse> SaveActiveProjectAsync();
    Task<SaveResponse> SaveProjectAs(string localFileFullName);
    Task<string> SelectTeamFolderFileAsync();
    Task<string> GetProjectTitle();
    Task<DiagnosticInfo> LoadRecentList();
    /// <summary>
    /// Runs the checks before the active project closes; the flag tells whether closing was
    /// canceled.
    /// </summary>
    Task<FlaggedResponse> LoadSettingsAsync();
    Task<string> ReadProjectNotes();
    Task<string> ReadProjectDescription();
    /// <summary>
    /// Asks the user for the file to save the project as.
    /// </summary>
    Task<string> ReadProjectAuthor();
    ValidationDetails CreateProject(string initialFolderFullName);
    ValidationDetails CreateProjectFromTemplate(string initialFolderFullName);
    ValidationDetails CreateProjectFromTemplate(string initialFolderFullName, Product product);
    /// <summary>
    /// Has the recent projects lists read again.
    /// </summary>
    Task ResetProjectAsync();
}
