/*
 * Parses a comma-separated mapping string into a Guid, a name and a list of EventEntry items, each
 * pairing an EventValue with a DisplayTag. Parsing runs once in the constructor, and the results
 * are then only readable from outside. Every part after the first two has the form "key:tag". The
 * key is compared against resolved strings to choose an EntryFlags or ButtonFlags value. The tag's
 * first letter, 'a', 'b' or 'h', selects how its DisplayTag is built.
 */
using System;
using System.Collections.Generic;

internal sealed class ObjectSpec
{
	private static readonly char[] Separators = new char[] { ',' };

	private Guid guid;
	private string name;
	private readonly List<EventEntry> entries = new List<EventEntry>();

	public ObjectSpec(string mapping)
	{
		Parse(mapping);
	}

	public Guid GetGuid()
	{
		return guid;
	}

	private void SetGuid(Guid value)
	{
		guid = value;
	}

	public string Name
	{
		get { return name; }
		private set { name = value; }
	}

	public IReadOnlyList<EventEntry> GetEntries()
	{
		return entries;
	}

	private void Parse(string mapping)
	{
		// Both null and empty input throw ArgumentNullException.
		if (string.IsNullOrEmpty(mapping))
		{
			throw new ArgumentNullException();
		}

		// Empty segments are dropped, so "g,,n,k:t" yields three parts; a guid, a name and at
		// least one entry are required.
		string[] parts = mapping.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length < 3)
		{
			throw new ArgumentException();
		}

		// The Guid constructor throws FormatException if the first part is not a valid GUID
		// string.
		SetGuid(new Guid(parts[0]));
		Name = parts[1];
		for (int i = 2; i < parts.Length; i++)
		{
			// A part with no colon gives a one-element array, so pair[1] throws
			// IndexOutOfRangeException; pieces after a second colon are ignored.
			string[] pair = parts[i].Split(new char[] { ':' });
			EventValue value = ParseValue(pair[0]);
			DisplayTag tag = ParseTag(pair[1]);
			entries.Add(new EventEntry(tag, value));
		}
	}

	/// <summary>
	/// Returns the first match, checked in order, wrapped in an EventValue; a null or unmatched key
	/// yields the default EventValue. The first fifteen keys map to EntryFlags members and the last
	/// six map to ButtonFlags.
	/// </summary>
	private static EventValue ParseValue(string key)
	{
		if (key == null)
		{
			return default(EventValue);
		}

		if (key == StringResolver.ResolveString(-1973204041))
		{
			return new EventValue(EntryFlags.A);
		}
		if (key == StringResolver.ResolveString(-1973204033))
		{
			return new EventValue(EntryFlags.B);
		}
		if (key == StringResolver.ResolveString(-1973366733))
		{
			return new EventValue(EntryFlags.X);
		}
		if (key == StringResolver.ResolveString(-1973204153))
		{
			return new EventValue(EntryFlags.Y);
		}
		if (key == StringResolver.ResolveString(-1973204145))
		{
			return new EventValue(EntryFlags.Start);
		}
		if (key == StringResolver.ResolveString(-1973204141))
		{
			return new EventValue(EntryFlags.Back);
		}
		if (key == StringResolver.ResolveString(-1973204122))
		{
			return new EventValue(EntryFlags.Guide);
		}
		if (key == StringResolver.ResolveString(-1973204118))
		{
			return new EventValue(EntryFlags.LeftShoulder);
		}
		if (key == StringResolver.ResolveString(-1973204103))
		{
			return new EventValue(EntryFlags.RightShoulder);
		}
		if (key == StringResolver.ResolveString(-1973204203))
		{
			return new EventValue(EntryFlags.LeftThumb);
		}
		if (key == StringResolver.ResolveString(-1973204187))
		{
			return new EventValue(EntryFlags.RightThumb);
		}
		if (key == StringResolver.ResolveString(-1973204174))
		{
			return new EventValue(EntryFlags.DPadUp);
		}
		if (key == StringResolver.ResolveString(-1973204167))
		{
			return new EventValue(EntryFlags.DPadDown);
		}
		if (key == StringResolver.ResolveString(-1973203766))
		{
			return new EventValue(EntryFlags.DPadLeft);
		}
		if (key == StringResolver.ResolveString(-1973203745))
		{
			return new EventValue(EntryFlags.DPadRight);
		}
		if (key == StringResolver.ResolveString(-1973203743))
		{
			return new EventValue(ButtonFlags.LeftX);
		}
		if (key == StringResolver.ResolveString(-1973203723))
		{
			return new EventValue(ButtonFlags.LeftY);
		}
		if (key == StringResolver.ResolveString(-1973203719))
		{
			return new EventValue(ButtonFlags.RightY);
		}
		if (key == StringResolver.ResolveString(-1973203830))
		{
			return new EventValue(ButtonFlags.LeftTrigger);
		}
		if (key == StringResolver.ResolveString(-1973203809))
		{
			return new EventValue(ButtonFlags.RightX);
		}
		if (key == StringResolver.ResolveString(-1973203795))
		{
			return new EventValue(ButtonFlags.RightTrigger);
		}
		return default(EventValue);
	}

	/// <summary>
	/// Null or empty text gives the default tag; any first character other than 'a', 'b' or 'h'
	/// throws InvalidOperationException.
	/// </summary>
	private static DisplayTag ParseTag(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return default(DisplayTag);
		}

		switch (text[0])
		{
			case 'a':
				// For "a12" the digits after the letter parse to 12; 'a' and 'b' differ only in
				// the boolean passed.
				return new DisplayTag(true, ParseIndex(text));
			case 'b':
				return new DisplayTag(false, ParseIndex(text));
			case 'h':
			{
				HatDirection direction;
				ControlId id = ParseHat(text, out direction);
				return new DisplayTag(id, direction);
			}
			default:
				throw new InvalidOperationException(StringResolver.ResolveString(-1973203784));
		}
	}

	private static int ParseIndex(string text)
	{
		return int.Parse(text.Substring(1));
	}

	/// <summary>
	/// Expects a single-digit hat number at position 1 and the mask from position 3 on, so "h0.4"
	/// gives Hat0 and Down. The character at position 2 is skipped unchecked. Masks combine bits (1
	/// up, 2 right, 4 down, 8 left), so 3 is UpRight; 0 and masks not listed, such as 5, fall back
	/// to Centered.
	/// </summary>
	private static ControlId ParseHat(string text, out HatDirection direction)
	{
		int hatIndex = int.Parse(text.Substring(1, 1));
		int mask = int.Parse(text.Substring(3));
		switch (mask)
		{
			case 1:
				direction = HatDirection.Up;
				break;
			case 2:
				direction = HatDirection.Right;
				break;
			case 3:
				direction = HatDirection.UpRight;
				break;
			case 4:
				direction = HatDirection.Down;
				break;
			case 6:
				direction = HatDirection.DownRight;
				break;
			case 8:
				direction = HatDirection.Left;
				break;
			case 9:
				direction = HatDirection.UpLeft;
				break;
			case 12:
				direction = HatDirection.DownLeft;
				break;
			default:
				direction = HatDirection.Centered;
				break;
		}
		// The control is found by offset from Hat0, so hat number 2 gives the member two past
		// Hat0.
		return ControlId.Hat0 + hatIndex;
	}
}
