/// <summary>
/// Registers MapTileDownloader as the implementation the registry resolves for IMapTileDownloader.
/// </summary>
internal sealed class ReportExtensions
{
    public static void SubmitReport(ITypeRegistry registry)
    {
        registry.RegisterMapping<IMapTileDownloader, MapTileDownloader>();
    }
}
