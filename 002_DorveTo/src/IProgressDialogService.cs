using System.Threading.Tasks;

/// <summary>
/// Shows a progress dialog for a running operation and hands back the reporter that drives it.
/// </summary>
internal interface IProgressDialogService
{
    Task<IProgressReporter> LoadAdditionalContent(string fileId, string revisionId);

    Task<IProgressReporter> UnloadContent();
}
