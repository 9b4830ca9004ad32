internal sealed partial class RemoteDownloader : IAsyncValidator
{
    private readonly IHttpApiClient httpClient;

    private readonly AppCredentials credentials;

    public RemoteDownloader(IHttpApiClient client)
    {
        Initialize(client);
    }
}
