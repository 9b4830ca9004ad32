/*
 * Provides a character search and prefix and suffix tests on a CharSegment by reading its backing
 * buffer directly at the segment's offset, with positions returned relative to the segment.
 */
using System;

internal static class SegmentExtensions
{
    public static int IndexOfChar(this CharSegment segment, char value, int startIndex, int count)
    {
        // startIndex is relative to the segment and is shifted by its offset; a hit is shifted
        // back, e.g. offset 10 and a match at buffer index 13 give 3.
        int index = Array.IndexOf(segment.GetBuffer(), value, segment.GetOffset() + startIndex, count);
        if (index == -1) return -1;
        return index - segment.GetOffset();
    }

    public static bool StartsWithAt(this CharSegment segment, string value)
    {
        // A value longer than the segment can never match, and an empty value always matches.
        if (value.Length > segment.GetLength()) return false;
        char[] buffer = segment.GetBuffer();
        for (var index = 0; index < value.Length; index++)
        {
            if (value[index] != buffer[index + segment.GetOffset()]) return false;
        }
        return true;
    }

    public static bool EndsWithAt(this CharSegment segment, string value)
    {
        if (value.Length > segment.GetLength()) return false;
        char[] buffer = segment.GetBuffer();
        // E.g. offset 4, length 6 and a 2-character value compare buffer positions 8 and 9.
        int start = segment.GetOffset() + segment.GetLength() - value.Length;
        for (var index = 0; index < value.Length; index++)
        {
            if (value[index] != buffer[index + start]) return false;
        }
        return true;
    }
}
