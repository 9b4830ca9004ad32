/// <summary>
/// Immutable holder of a glyph code, a character and two float offsets. The constructor fills
/// offsetX from height and offsetY from descent, so the parameter names differ from the getters.
/// </summary>
internal sealed class GlyphInfo
{
	private readonly ushort glyphCode;

	private readonly char symbol;

	private readonly float offsetX;

	private readonly float offsetY;

	public GlyphInfo(float height, float descent, ushort numItalic, char firstPitchAndFamily)
	{
		offsetX = height;
		offsetY = descent;
		glyphCode = numItalic;
		symbol = firstPitchAndFamily;
	}

	public ushort GetGlyphCode()
	{
		return glyphCode;
	}

	public char GetSymbol()
	{
		return symbol;
	}

	public float GetOffsetX()
	{
		return offsetX;
	}

	public float GetOffsetY()
	{
		return offsetY;
	}
}
