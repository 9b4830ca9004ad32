/// <summary>
/// Public event and serialization surface built on Microsoft.Identity.Client token-cache
/// notifications. SessionEventHandler delegates can be added to or removed from the start set, and
/// added to the end set. Asynchronous handlers take TokenCacheNotificationArgs and return a Task,
/// and are added, removed or notified by instance. The remaining members, all hidden from editor
/// browsing, read and write raw state, cache, buffer and header bytes, plus a ByteSegments metadata
/// value. SetStateBytes also takes a replace flag, while the other setters take only the data. Each
/// getter returns the type its namesake setter accepts.
/// </summary>
public interface ISessionEventSource
{
    void AddStartHandler(SessionEventHandler handler);
    void RemoveStartHandler(SessionEventHandler handler);
    void AddEndHandler(SessionEventHandler handler);
    void AddAsyncHandler(System.Func<Microsoft.Identity.Client.TokenCacheNotificationArgs, System.Threading.Tasks.Task> handler);
    void RemoveAsyncHandler(System.Func<Microsoft.Identity.Client.TokenCacheNotificationArgs, System.Threading.Tasks.Task> handler);
    void NotifyAsyncHandler(System.Func<Microsoft.Identity.Client.TokenCacheNotificationArgs, System.Threading.Tasks.Task> handler);
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    byte[] GetStateBytes();
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    void SetStateBytes(byte[] data, bool replace);
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    byte[] GetCacheBytes();
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    void SetCacheBytes(byte[] data);
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    byte[] GetBufferBytes();
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    void SetBufferBytes(byte[] data);
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    byte[] GetHeaderBytes();
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    void SetHeaderBytes(byte[] data);
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    ByteSegments GetMetadata();
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    void SetMetadata(ByteSegments metadata);
}
