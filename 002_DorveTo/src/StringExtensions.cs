/*
 * String helpers for UTF-8 encoding, for replacing every occurrence under a chosen comparison and
 * for a null-tolerant contains check.
 */
using System;
using System.Text;

internal static class StringExtensions
{
	public static byte[] ToUtf8Bytes(this string value)
	{
		UTF8Encoding encoding = new UTF8Encoding();
		return encoding.GetBytes(value);
	}

	/// <summary>
	/// Null or whitespace text comes back unchanged, as does text when the old and new values
	/// compare equal or the old value is longer.
	/// </summary>
	public static string ReplaceAll(this string text, string oldValue, string newValue, StringComparison comparison)
	{
		if (string.IsNullOrWhiteSpace(text))
		{
			return text;
		}

		if (string.IsNullOrWhiteSpace(oldValue))
		{
			throw new ArgumentException(StringResolver.ResolveString(-1973360220));
		}

		if (string.Compare(oldValue, newValue, comparison) == 0)
		{
			return text;
		}

		if (oldValue.Length > text.Length)
		{
			return text;
		}

		StringBuilder builder = new StringBuilder();
		int lastIndex = 0;
		// Searching resumes after each match, so matches never overlap: replacing "aa" with "b" in
		// "aaa" gives "ba".
		for (int index = text.IndexOf(oldValue, comparison); index != -1; index = text.IndexOf(oldValue, index, comparison))
		{
			builder.Append(text.Substring(lastIndex, index - lastIndex));
			builder.Append(newValue);
			index += oldValue.Length;
			lastIndex = index;
		}

		builder.Append(text.Substring(lastIndex));
		return builder.ToString();
	}

	public static bool ContainsText(this string text, string value, StringComparison comparison)
	{
		// A null on either side counts as not found instead of throwing.
		if (text == null || value == null)
		{
			return false;
		}

		return text.IndexOf(value, comparison) >= 0;
	}
}
