/// <summary>
/// Loads upload and download data asynchronously as SurveyState and ItemListHolder, and offers
/// awaitable sync and save operations.
/// </summary>
internal interface DropboxProjectFeatureService
{
    System.Threading.Tasks.Task<SurveyState> LoadUploadAsync();
    System.Threading.Tasks.Task<ItemListHolder> LoadDownloadAsync();
    System.Threading.Tasks.Task SyncAsync();
    System.Threading.Tasks.Task SaveAsync();
}
