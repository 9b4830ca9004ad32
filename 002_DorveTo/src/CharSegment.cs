/// <summary>
/// A run of characters inside a larger buffer, read without copying: the buffer, where the run
/// starts and how long it is. The indexer takes a position in the whole buffer.
/// </summary>
internal readonly struct CharSegment
{
    private readonly char[] buffer;
    private readonly int offset;
    private readonly int length;

    public CharSegment(char[] buffer, int offset, int length)
    {
        this.buffer = buffer;
        this.offset = offset;
        this.length = length;
    }

    public char this[int index] => buffer[index];

    public char[] GetBuffer()
    {
        return buffer;
    }

    public int GetOffset()
    {
        return offset;
    }

    public int GetLength()
    {
        return length;
    }

    public override string ToString()
    {
        return new string(buffer, offset, length);
    }
}
