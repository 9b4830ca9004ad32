/// <summary>
/// Holds one rendered glyph's character, bitmap data, size, placement offsets and advance in
/// readonly fields set by the constructor. The byte array is stored and returned by reference, not
/// copied, so a caller that changes it also changes the glyph's data.
/// </summary>
internal sealed class GlyphRecord
{
    private readonly char _character;
    private readonly byte[] _data;
    private readonly int _width;
    private readonly int _height;
    private readonly float _offsetX;
    private readonly float _offsetY;
    private readonly float _advance;

    public GlyphRecord(char character, byte[] data, int width, int height, float offsetX, float offsetY, float advance)
    {
        _character = character;
        _data = data;
        _width = width;
        _height = height;
        _offsetX = offsetX;
        _offsetY = offsetY;
        _advance = advance;
    }

    public char GetCharacter() => _character;

    public byte[] GetData() => _data;

    public int GetWidth() => _width;

    public int GetHeight() => _height;

    public float GetOffsetX() => _offsetX;

    public float GetOffsetY() => _offsetY;

    public float GetAdvance() => _advance;
}
