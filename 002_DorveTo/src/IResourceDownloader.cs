/// <summary>
/// Fetches the resource at a Uri within a RenderSession and yields an OpenResult.
/// </summary>
interface IResourceDownloader {
    System.Threading.Tasks.Task<OpenResult> FetchResourceAsync(System.Uri address, RenderSession session);
}
