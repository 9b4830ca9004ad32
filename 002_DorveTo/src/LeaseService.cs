// Stand-in for the maker's lease service, which takes and gives back a lease on a project held in
// the cloud (its binding pairs the storage target with the reason a lease was refused). The service
// is not part of this build and is never reached: no lease is ever granted. CreateAsync reports the
// failure the way its contract gives it (the exception in the tuple), and DeleteAsync, having no
// lease to give back, fails with the same error. ServiceRegistrar2 maps IAuditLog to it; nothing
// else resolves that interface.
using System;
using System.Threading.Tasks;

internal sealed class LeaseService : IAuditLog
{
    public Task<Tuple<LayerBinding, Exception>> CreateAsync(Guid id, string name, string path, string description, DateTime timestamp)
    {
        return Task.FromResult(Tuple.Create<LayerBinding, Exception>(null, Unavailable(name)));
    }

    public Task DeleteAsync(Guid id, string name, string path)
    {
        var result = new TaskCompletionSource<bool>();
        result.SetException(Unavailable(name));
        return result.Task;
    }

    private static Exception Unavailable(string name)
    {
        return new NotSupportedException("No lease service is reachable from this machine; no lease is held on " + name + ".");
    }
}
