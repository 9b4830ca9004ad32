/*
 * Splits a search string on spaces into words, tests case-insensitively that text contains every
 * word, and cuts text into SearchTextParts that mark the runs covered by any occurrence of any
 * word. Highlight turns each occurrence into the character positions it covers, groups consecutive
 * covered positions while walking the text, then slices the text into plain and highlighted pieces
 * in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class SearchTextMatcher
{
    /// <summary>
    /// Ordinal, case-insensitive substring test; an empty word list yields true.
    /// </summary>
    public static bool AllContain(IEnumerable<string> words, string text)
    {
        return words.All(word => text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0);
    }

    /// <summary>
    /// Only the space character separates words, and runs of spaces yield no empty words.
    /// </summary>
    public static List<string> SplitWords(string text)
    {
        return text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    public static bool ContainsAllWords(string search, string text)
    {
        return AllContain(SplitWords(search), text);
    }

    public static List<SearchTextPart> Highlight(string search, string text)
    {
        return Highlight(SplitWords(search), text);
    }

    public static List<SearchTextPart> Highlight(IEnumerable<string> words, string text)
    {
        if (!words.Any())
        {
            return new List<SearchTextPart> { new SearchTextPart(text, false) };
        }

        // Each occurrence becomes the positions it covers: "ab" found at 3 gives [3, 4].
        // Overlapping or adjacent occurrences merge into one run below.
        List<List<int>> matches = words
            .SelectMany(word => StringExtensions2.IndexesOf(text, word, StringComparison.OrdinalIgnoreCase)
                .ToList()
                .Select(start => Enumerable.Range(start, word.Length).ToList()))
            .ToList();
        if (!matches.Any())
        {
            return new List<SearchTextPart> { new SearchTextPart(text, false) };
        }

        // An unmatched index after a non-empty group opens an empty group, so the next match
        // starts a new run. For "xabyab" and "ab" the groups end as [1,2] and [4,5].
        List<List<int>> groups = new List<List<int>>();
        foreach (int index in Enumerable.Range(0, text.Length))
        {
            List<int> last = groups.LastOrDefault();
            if (matches.Any(match => match.Contains(index)))
            {
                if (last == null)
                    groups.Add(new List<int> { index });
                else
                    last.Add(index);
            }
            else if (last != null && last.Any())
            {
                groups.Add(new List<int>());
            }
        }

        // Drops the empty group left behind by a trailing gap.
        groups = groups.Where(group => group.Any()).ToList();
        List<SearchTextPart> parts = new List<SearchTextPart>();
        int position = 0;
        // Each group first emits any plain text between the previous run and its start, then its
        // highlighted run, whose length is Count because its indices are consecutive.
        foreach (List<int> group in groups)
        {
            if (group.First() - position != 0)
            {
                parts.Add(new SearchTextPart(text.Substring(position, group.First() - position), false));
            }

            parts.Add(new SearchTextPart(text.Substring(group.First(), group.Count), true));
            position = group.First() + group.Count;
        }

        // Any text after the last run becomes a final plain part.
        if (position < text.Length)
        {
            parts.Add(new SearchTextPart(text.Substring(position), false));
        }

        return parts;
    }
}
