/// <summary>
/// Gets or replaces the whole stored content as one byte array.
/// </summary>
internal interface IByteStore
{
    byte[] GetBytes();
    void SetBytes(byte[] data);
}
