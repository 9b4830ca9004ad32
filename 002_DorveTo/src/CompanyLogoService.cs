/*
 * Implements IGuidStore by handing off every call. The constructor and each interface method put
 * this instance and their arguments into an object array. They pass it, with a stream from
 * ResourceLoader, to a newly created reader, and cast whatever comes back to the task type the
 * interface expects.
 */
using System;
using System.Threading.Tasks;

internal sealed class CompanyLogoService : IGuidStore
{
    private readonly IHttpApiClient apiClient;

    public CompanyLogoService(
        IHttpApiClient mapDir)
    {
        Initialize(mapDir);
    }

    Task<Guid?> IGuidStore.GetGuidAsync(string filePath)
    {
        var args = new object[] { this, filePath };

        return (Task<Guid?>)ResourceLoader.CreateReader().ufa(ResourceLoader.GetResourceStream(), "", args);
    }

    Task<string> IGuidStore.SetNameAsync(Guid logoId, string key)
    {
        var args = new object[] { this, logoId, key };

        return (Task<string>)ResourceLoader.CreateReader().ufa(ResourceLoader.GetResourceStream(), "", args);
    }

    Task IGuidStore.DeleteAsync(Guid logoId)
    {
        var args = new object[] { this, logoId };

        return (Task)ResourceLoader.CreateReader().ufa(ResourceLoader.GetResourceStream(), "", args);
    }

    private void Initialize(IHttpApiClient client)
    {
        var args = new object[] { this, client };

        // This call differs from the interface methods: it uses tye instead of ufa, passes a
        // non-empty string and ignores any result.
        ResourceLoader.CreateReader().tye(ResourceLoader.GetResourceStream(), ",9e;g-RSF4", args);
    }
}
