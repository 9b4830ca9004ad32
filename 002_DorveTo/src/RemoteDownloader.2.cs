// The rest of RemoteDownloader, which no file holds: its Initialize and its
// IAsyncValidator.ValidateAsync. What the maker's server checks, and where it is, is in no file,
// and no run reaches a host outside this machine, so a value is never sent: as a stand-in for that
// remote check, every value is refused (false). Initialize keeps the client it is handed.
using System.Threading.Tasks;

internal sealed partial class RemoteDownloader
{
    private void Initialize(IHttpApiClient client)
    {
        httpClient = client;
    }

    Task<bool> IAsyncValidator.ValidateAsync(string value, int option)
    {
        return Task.FromResult(false);
    }
}
