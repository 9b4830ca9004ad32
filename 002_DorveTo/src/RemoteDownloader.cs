internal sealed partial class RemoteDownloader : IAsyncValidator
{
    private IHttpApiClient httpClient;

    private readonly AppCredentials credentials;

    public RemoteDownloader(IHttpApiClient client)
    {
        Initialize(client);
    }
}
