/// <summary>
/// Holds three byte-array slots, named state, buffer and cache, each with a getter and a setter;
/// only the state setter also takes a persist flag.
/// </summary>
public interface IBinaryStore
{
    byte[] GetStateBytes();
    void SetStateBytes(byte[] bytes, bool persist);
    byte[] GetBufferBytes();
    void SetBufferBytes(byte[] bytes);
    byte[] GetCacheBytes();
    void SetCacheBytes(byte[] bytes);
}
