/// <summary>
/// Keeps the array reference it is given; the array is not copied on set or get.
/// </summary>
internal sealed class PayloadHolder : IByteStore
{
    private byte[] _bytes;

    public byte[] GetBytes()
    {
        return _bytes;
    }

    public void SetBytes(byte[] bytes)
    {
        _bytes = bytes;
    }
}
