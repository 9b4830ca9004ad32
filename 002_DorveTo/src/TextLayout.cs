using System;
using System.Collections.Generic;

// Compiles font data using a character mapper.
// Provides methods to write the compiled font data to byte buffers and to obtain same-text font layouts.
internal sealed class TextLayout : IStreamSerializer
{
    // Constructs a new instance of TextLayout.
    public TextLayout(ICharMapper provider)
    {
        this.provider = provider;

        this.characters = new List<GlyphRecord>();
        this.characterIndices = new Dictionary<Char, UInt16>();

        this.charMissing = '□';

        var missingChar = this.provider.MapChar(this.charMissing);

        // The cell size is taken from the placeholder glyph, so every glyph registered later must
        // match it or RegisterChar throws.
        SetCellWidth(missingChar.GetWidth());
        SetCellHeight(missingChar.GetHeight());

        // Insert the missing character in character indices.
        RegisterChar(charMissing, missingChar);

        // The placeholder is always registered first, so it sits at index 0; this assignment holds
        // only while nothing is registered before it in the constructor.
        this.indexMissing = 0;
    }

    #region Properties

    // Whether characters were registered since the last flush.
    public bool IsStreamOpen()
    {
        return this.isDirty;
    }

    private void SetDirty(bool value)
    {
        this.isDirty = value;
    }

    // Number of registered characters.
    public int GetStreamLength()
    {
        return this.characters.Count;
    }

    // Cell width of the font.
    public int GetCellWidth()
    {
        return this.cellWidth;
    }

    private void SetCellWidth(int value)
    {
        this.cellWidth = value;
    }

    // Cell height of the font.
    public int GetStreamVersion()
    {
        return this.cellHeight;
    }

    private void SetCellHeight(int value)
    {
        this.cellHeight = value;
    }

    #endregion

    #region Utility Methods

    // Registers a character in character index dictionary.
    private void RegisterChar(Char c, GlyphRecord character)
    {
        // The character must have the same cell dimensions as the font.
        if (GetCellWidth() != character.GetWidth() || GetStreamVersion() != character.GetHeight())
        {
            throw new InvalidOperationException(StringResolver.ResolveString(-1973137293));
        }

        // The index is the list position before the add, so indices stay equal to positions in
        // characters. Past 65535 glyphs the cast to UInt16 wraps.
        UInt16 index = (UInt16)this.characters.Count;

        // Dictionary.Add throws on a duplicate char, so callers check ContainsKey first.
        this.characterIndices.Add(c, index);
        this.characters.Add(character);

        // Any new glyph sets the flag, including glyphs added while laying out text, so
        // ReadStreamItems can leave the stream open.
        SetDirty(true);
    }

    // Gets the index of a character or registers it if it is not already.
    // If this returns the index of the missing character, it means that registration was unsuccessful.
    private UInt16 RegisterOrGetCharIndex(Char c)
    {
        if (!this.characterIndices.ContainsKey(c))
        {
            // Attempt to create the char object from the provider.
            GlyphRecord character = this.provider.MapChar(c);

            // Unmapped chars are cached as aliases of the placeholder, so the provider is asked
            // only once per char and no new glyph is added.
            if (character == null)
            {
                // Character does not exist. Insert missing character here.
                this.characterIndices.Add(c, this.indexMissing);
            }
            else
            {
                // Character exists. Register it.
                RegisterChar(c, character);
            }
        }

        return this.characterIndices[c];
    }

    #endregion

    #region IStreamSerializer Interface

    // Clears the flag that marks newly registered characters.
    void IStreamSerializer.FlushStream()
    {
        SetDirty(false);
    }

    // Gets the index associated with a character.
    UInt16 IStreamSerializer.GetCharIndex(Char c)
    {
        return RegisterOrGetCharIndex(c);
    }

    // Buffers all characters, compiles them into a single byte array, and returns this array.
    Byte[] IStreamSerializer.ReadStreamBytes()
    {
        // This is an optimization that uses a list of system bytes to store all font data.
        var buffer = new List<Byte>();

        // It is now possible to take all characters and put their data into buffer.
        foreach (var character in this.characters)
        {
            // Glyph data is appended in index order, so a glyph's place in the buffer follows from
            // its index.
            buffer.AddRange(character.GetData());
        }

        // Return the array representation of the list buffer.
        return buffer.ToArray();
    }

    // Creates a text layout for the entire text to be rendered at the same time.
    // This greatly improves the parsing of multiple strings or large text files.
    List<HslTextParseResult> IStreamSerializer.ReadStreamItems(string str, FontStyle xAlign, ITextStyle yAlign)
    {
        // Fun part: write the text into the text array. Just take the string and put the characters into the text array.
        Char[] strText = str.ToCharArray();
        // Carriage returns are dropped, so "\r\n" counts as one break and "\r" alone takes no
        // position.
        List<Char> text = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(strText, ev => ev != '\r'));

        // Next thing, we want to know how many lines there are in this text, what's the length of each line and where each line starts.
        List<Int32> textLineLengths = new List<Int32>();
        Int32 currentTextLineLength = 0;
        Int32 currentId;

        for (currentId = 0; currentId < text.Count; currentId++)
        {
            if (text[currentId] == '\n')
            {
                textLineLengths.Add(currentTextLineLength);
                currentTextLineLength = 0;
                continue;
            }

            currentTextLineLength++;
        }

        // The last line is always added, even if empty: "" gives one line of length 0 and "a\n"
        // gives two lines.
        textLineLengths.Add(currentTextLineLength);

        // Now we need to compute the height multiplier.
        Single heightMultiplier;

        switch (yAlign)
        {
            case ITextStyle.Top:
                // Every line goes below zero, starting at -0.5, then -1.5, and so on.
                heightMultiplier = -0.5f;
                break;
            case ITextStyle.Center:
                // The multiplier spreads lines around zero. With 3 lines it is 1.0, so the lines
                // sit at 1, 0 and -1.
                heightMultiplier = (textLineLengths.Count - 1) * 0.5f;
                break;
            case ITextStyle.Bottom:
                // With 3 lines this is 2.5, so the lines sit at 2.5, 1.5 and 0.5 and the last line
                // ends just above zero.
                heightMultiplier = (textLineLengths.Count - 1) + 0.5f;
                break;
            default:
                throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973137319), yAlign, null);
        }

        // The results will go here.
        List<HslTextParseResult> results = new List<HslTextParseResult>();

        // Main line iterator. Read each line.
        Int32 totalLengthRead = 0;

        for (Int32 currentTextLineId = 0; currentTextLineId < textLineLengths.Count; currentTextLineId++)
        {
            // Reading current line. Get its length.
            var characterCount = textLineLengths[currentTextLineId];

            // Compute this particular line's height.
            Single lineHeightOffset = heightMultiplier - currentTextLineId;

            // Different alignments require different calculations.
            Single lineWidth = 0.0f;
            // The first pass uses a copy of the read position so the second pass can read the same
            // line again.
            var tempDelta = totalLengthRead;

            for (int j = 0; j < characterCount; j++)
            {
                var currentTextLineCharacter = text[tempDelta];
                // Each lookup may register a glyph, so measuring a line can grow the character
                // list.
                var charIndex = RegisterOrGetCharIndex(currentTextLineCharacter);

                // Find the character in the font characters list and get the width.
                var currentCharacter = this.characters[charIndex];

                // Just add the character width to total count.
                lineWidth += currentCharacter.GetOffsetX();

                // Increase delta.
                tempDelta++;
            }

            // X alignment now.
            Single lineWidthOffset;

            switch (xAlign)
            {
                case FontStyle.Left:
                    lineWidthOffset = 0.0f;
                    break;
                case FontStyle.Center:
                    // For a line 4 units wide the start is -1.5, so the line is centred with a
                    // one-unit shift.
                    lineWidthOffset = -((lineWidth - 1) * 0.5f);
                    break;
                case FontStyle.Right:
                    // The line ends at zero.
                    lineWidthOffset = -lineWidth;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973137300), xAlign, null);
            }

            // Write starting at this line and start reading all characters.
            // Continue this for several times - it will read all text and will be precompiled in text line arrays.
            for (int j = 0; j < characterCount; j++)
            {
                // Read current character.
                Char character = text[totalLengthRead];
                // The index here is the same as in the measuring pass, because the first pass has
                // already cached it.
                var charIndex = RegisterOrGetCharIndex(character);

                // Find the character in the font characters list and get the width.
                var currentCharacter = this.characters[charIndex];

                // Next - just position the character based on its offsets.
                Single characterXPos = lineWidthOffset + currentCharacter.GetOffsetY();
                Single characterYpos = lineHeightOffset + currentCharacter.GetAdvance();

                // Write into parse result.
                HslTextParseResult parseResult = new HslTextParseResult(characterXPos, characterYpos, charIndex, character);
                results.Add(parseResult);

                // Increase... flow.
                lineWidthOffset += currentCharacter.GetOffsetX();
                totalLengthRead++;
            }

            // Skip the line break.
            totalLengthRead++;
        }

        // And we're done :)
        return results;
    }
    #endregion

    #region Fields

    private readonly ICharMapper provider;

    private readonly List<GlyphRecord> characters;

    private readonly IDictionary<Char, UInt16> characterIndices;

    // Missing character and its index.
    private readonly UInt16 indexMissing;

    private readonly Char charMissing;

    private bool isDirty;

    private int cellWidth;

    private int cellHeight;

    #endregion
}
