using System;
using System.Collections.Generic;

/// <summary>
/// Lays out the characters of a text stream.
/// </summary>
internal interface IStreamSerializer
{
    void FlushStream();
    UInt16 GetCharIndex(Char c);
    Byte[] ReadStreamBytes();
    List<HslTextParseResult> ReadStreamItems(string str, FontStyle xAlign, ITextStyle yAlign);
}
