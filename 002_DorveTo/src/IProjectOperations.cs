/// <summary>
/// Opens projects asynchronously in two ways. The first opens from storage by folder, file name and
/// Guid, yielding ProjectStorageInfo paired with a ValidatedResponse. The second opens from a path
/// with a display name, working folder and source, yielding an OpenResponse.
/// </summary>
internal interface IProjectOperations
{
    System.Threading.Tasks.Task<System.Tuple<DorveTo.Core.Common.Domain.Storage.ProjectStorageInfo, DorveTo.Core.Common.Toolkit.Validation.ValidatedResponse>> OpenStorageProject(
        string folder,
        string fileName,
        System.Guid projectId);
    System.Threading.Tasks.Task<DorveTo.Core.Common.Domain.Project.OpenResponse> OpenProjectFromPath(
        string path,
        string displayName,
        string workingFolder,
        string source);
}
