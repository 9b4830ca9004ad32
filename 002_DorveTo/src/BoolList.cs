using System;

/// <summary>
/// A fixed-size list of flags.
/// </summary>
internal sealed class BoolList
{
	private bool[] flags;

	internal BoolList(int count)
	{
		// Zero gives an empty list. Only negative counts throw.
		if (count < 0)
		{
			throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973079419));
		}
		flags = new bool[count];
	}

	public bool this[int index]
	{
		get
		{
			return flags[index];
		}
		// Any caller can read flags, but only this assembly can set them.
		internal set
		{
			flags[index] = value;
		}
	}

	public int Count
	{
		get
		{
			return flags.Length;
		}
	}
}
