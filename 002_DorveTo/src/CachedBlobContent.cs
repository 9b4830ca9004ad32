/// <summary>
/// Holds a byte array and a Rectangle2 fixed at construction; GetData returns the stored array
/// reference itself, not a copy.
/// </summary>
internal sealed class CachedBlobContent :
    BlobContentBase
{
    
    private readonly byte[] data;
    
    private readonly Rectangle2 metadata;
    
    public CachedBlobContent(byte[] data, Rectangle2 metadata)
    {
        this.data = data;
        
        this.metadata = metadata;
    }
    
    
    public byte[] GetData()
    {
        return data;
    }

    
    public Rectangle2 GetMetadata()
    {
        return metadata;
    }
}
