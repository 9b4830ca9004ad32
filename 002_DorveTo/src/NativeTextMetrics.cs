/// <summary>
/// Text metrics struct with two short dimensions, pixel format and glyph data, then many
/// single-byte attributes and one private reserved byte, then integer ascent, descent and leading.
/// The fields are internal, so only this assembly can read them.
/// </summary>
internal struct NativeTextMetrics
{
    internal short Width;
    internal short Height;
    internal PixelFormatFlags Font;
    internal GlyphInfo Glyph;
    internal byte Alpha;
    internal byte Red;
    internal byte Green;
    internal byte Blue;
    internal byte Italic;
    internal byte Underline;
    internal byte Weight;
    internal byte Pitch;
    internal byte Spacing;
    internal byte Kerning;
    internal byte Scale;
    internal byte Charset;
    internal byte Quality;
    internal byte Level;
    internal byte Depth;
    internal byte Mode;
    internal byte Variant;
    internal byte Rank;
    private byte reserved;
    internal int Ascent;
    internal int Descent;
    internal int Leading;
}
