// Stand-in for the client of the maker's gateway service that looks up the contact details (the
// e-mail addresses) of an identity by its id. The service is not part of this build and is never
// reached: no identity is known here, so every lookup fails with the error a missing service gives.
// ServiceRegistrar2 maps IEntityLookup to it; nothing else resolves that interface.
using System;
using System.Threading.Tasks;

internal sealed class SurveyGatewayClient : IEntityLookup
{
    public Task<ContactInfo> FindEntityAsync(Guid id)
    {
        return Unavailable(id);
    }

    public Task<ContactInfo> LoadEntityAsync(Guid id)
    {
        return Unavailable(id);
    }

    private static Task<ContactInfo> Unavailable(Guid id)
    {
        var error = new NotSupportedException("No contact gateway is reachable from this machine; identity " + id + " is not known.");
        var result = new TaskCompletionSource<ContactInfo>();
        result.SetException(error);
        return result.Task;
    }
}
