using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Project;
using DorveTo.Core.Common.Domain.Storage;

/// <summary>
/// Creates and saves a new project, and opens a terrain (elevation and image files) as a project.
/// </summary>
internal interface IProjectOperationsService
{
    Task<SaveResponse> SaveProjectAsync(ProjectStorageInfo storageInfo, string projectName, SurveyProfile profile);
    Task<OpenResponse> OpenTerrainAsync(string terrainFile, string terrainName, string elevationFile, string imageFile);
}
