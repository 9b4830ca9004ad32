/// <summary>
/// One laid-out character of a text: its position and the index of its glyph in the font's
/// character list.
/// </summary>
internal sealed class HslTextParseResult
{
    private readonly float x;
    private readonly float y;
    private readonly ushort charIndex;
    private readonly char character;

    public HslTextParseResult(float x, float y, ushort charIndex, char character)
    {
        this.x = x;
        this.y = y;
        this.charIndex = charIndex;
        this.character = character;
    }
}
