/// <summary>
/// Gives the rendered glyph of a character from the first installed font that has it; null when
/// none has.
/// </summary>
internal interface ICharMapper
{
    GlyphRecord MapChar(char character);
}
