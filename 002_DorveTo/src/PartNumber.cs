using System;

internal struct PartNumber
{
	public byte Major;
	public byte Minor;
	public byte Revision;
	/// <summary>
	/// Example: 2, 3, 4 gives 2304. Results stay distinct only while Minor is at most 9 and
	/// Revision at most 99. For instance, 1, 10, 0 and 2, 0, 0 both give 2000.
	/// </summary>
	public int ToVersionNumber() => Major*1000+Minor*100+Revision;
}
internal sealed class SurveyorCanvas : IPointSource
{
	private DrawingSurface surface;
	public SurveyorCanvas() => surface.SetConnected(true);
	internal static float Scale = 1f;
	/// <summary>
	/// Any line kind not listed falls back to Button1.
	/// </summary>
	internal static GamepadButton ToLineStyle(LineKind a) => a switch
	{
		LineKind.Button1 => GamepadButton.Button1, 
		LineKind.Button3 => GamepadButton.Button3, 
		LineKind.Button2 => GamepadButton.Button2, 
		LineKind.Button4 => GamepadButton.Button4, 
		LineKind.Button5 => GamepadButton.Button5, 
		_ => GamepadButton.Button1, 
	};
	private void SetButtonState(GamepadButton button, bool pressed)
	{
		if (pressed) surface.SetFlag((int)button);
		else surface.ClearFlag((int)button);
	}
	public void ApplyOrigin(GridRecord record) => surface.Grow(record.X, record.Y);
	public void OffsetBounds(PaddingInfo padding)
	{
		surface.SetLocationX(surface.LocationX() + padding.Xrel);
		surface.SetLocationY(surface.LocationY() + padding.Yrel);
	}
	public void ApplyStyle(RecordHeader2 header)
	{
		bool pressed = header.Kind == StyleKind.Pressed;
		SetButtonState(ToLineStyle(header.Owner), pressed);
	}
	public DrawingSurface GetPoint()
	{
		var point = surface;
		if (ContextRegistrar.IsMacOS())
		{
			point.SetLocationX((int)System.Math.Round(point.LocationX() * Scale));
			point.SetLocationY((int)System.Math.Round(point.LocationY() * Scale));
		}
		return(point);
	}
	/// <summary>
	/// Only index 0 yields the current point. Every other index returns a default surface.
	/// </summary>
	public DrawingSurface GetPoint(int index)
	{
		switch (index)
		{
			case 0:
				return GetPoint();
			default:
			{
				var result = default(DrawingSurface);
				return result;
			}
		}
	}
	public DrawingSurface GetOrigin()
	{
		DisplayFlags flags = NativeApi2.GetGlobalMouseState(out var x, out int y);
		if (ContextRegistrar.IsMacOS())
		{
			// Math.Round rounds halves to even. With Scale 1.5, x of 7 becomes 10.5, which rounds
			// to 10.
			x = (int)System.Math.Round(x*Scale);
			y = (int)System.Math.Round(y*Scale);
		}
		var origin = default(DrawingSurface);
		origin.SetConnected(true);
		origin.SetLocationX(x);
		origin.SetLocationY(y);
		origin.SetSize(surface.GetSize().GetX(), surface.GetSize().GetY());
		origin[GamepadButton.Button1] = (flags & DisplayFlags.Button1) != 0;
		origin[GamepadButton.Button2] = (flags & DisplayFlags.Button2) != 0;
		origin[GamepadButton.Button3] = (flags & DisplayFlags.Button3) != 0;
		origin[GamepadButton.Button4] = (flags & DisplayFlags.Button4) != 0;
		origin[GamepadButton.Button5] = (flags & DisplayFlags.Button5) != 0;
		return origin;
	}
	public void SetPoint(double x, double y)
	{
		// The int casts truncate toward zero, so 3.9 becomes 3 and -3.9 becomes -3.
		NativeApi2.WarpMouseGlobal((int)x, (int)y);
	}
}
