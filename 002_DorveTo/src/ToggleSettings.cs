using System;

/// <summary>
/// Holds a toggle mode and kind, each limited to its two values.
/// </summary>
internal sealed class ToggleSettings
{
	private ToggleMode mode;
	private ToggleKind kind;

	public ToggleSettings()
	{
		// kind starts as On, while mode starts at the enum's zero value.
		kind = ToggleKind.On;
		mode = default(ToggleMode);
	}

	public ToggleMode GetMode()
	{
		return mode;
	}

	public void SetMode(ToggleMode value)
	{
		// Only the values 0 and 1 are accepted. Any other value cast to the enum throws.
		if ((int)value < 0 || (int)value > 1)
		{
			throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973378436));
		}
		mode = value;
	}

	public ToggleKind GetKind()
	{
		return kind;
	}

	public void SetKind(ToggleKind value)
	{
		if ((int)value < 0 || (int)value > 1)
		{
			throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973378557));
		}
		kind = value;
	}
}
