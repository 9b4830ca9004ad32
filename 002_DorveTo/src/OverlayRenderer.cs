/*
 * Keeps graticule style settings and pushes them into the palette settings: eight flags, three
 * colors, a highlight color, opacity, scale, and two color lists. Most setters store a value and
 * then call RedisplayAfter, some only when the flag that uses the value is on. RedisplayAfter
 * decides from the flags which groups of values to send, and it always ends with SetOptions. The
 * pattern values come from the bounds provider on each redisplay, so they follow the provider's
 * current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorveTo.Core.Common.Toolkit.Color;

internal sealed class OverlayRenderer : IGraticuleStyle, ExtentSource
{
	private readonly IBoundsProvider m_BoundsProvider;
	private readonly IPaletteSettings m_PaletteSettings;
	private readonly IDrawingFactory m_DrawingFactory;
	private readonly GraphicsLayer m_GraphicsLayer;
	private readonly IStateFactory m_StateFactory;
	private bool m_IsGridVisible;
	private bool m_IsLabelVisible;
	private bool m_IsAxisVisible;
	private bool m_IsLegendVisible;
	private bool m_IsTickVisible;
	private bool m_IsSnapEnabled;
	private bool m_IsOutlineVisible;
	private bool m_IsShadowEnabled;
	private Color m_GraticuleColor;
	private double m_Scale;
	private Color m_PrimaryColor;
	private Color m_SecondaryColor;
	private Color m_BackgroundColor;
	/// <summary>
	/// Stops and bands are both kept as color/float pairs; their setters convert doubles and
	/// angles, the angles into degrees, before storing.
	/// </summary>
	private IReadOnlyList<Tuple<Color, float>> m_ColorStops;
	private IReadOnlyList<Tuple<Color, float>> m_ColorBands;
	private double m_Opacity;

	public OverlayRenderer(IBoundsProvider boundsProvider, IPaletteSettings paletteSettings,
		IDrawingFactory drawingFactory, GraphicsLayer graphicsLayer, IStateFactory stateFactory)
	{
		m_BoundsProvider = boundsProvider;
		m_PaletteSettings = paletteSettings;
		m_DrawingFactory = drawingFactory;
		m_GraphicsLayer = graphicsLayer;
		m_StateFactory = stateFactory;

		// Opacity starts fully opaque and both lists start empty, so a redisplay before any list
		// setter sends empty lists rather than null.
		SetOpacityValue(1);
		m_ColorStops = new List<Tuple<Color, float>>();
		m_ColorBands = new List<Tuple<Color, float>>();
	}

	bool IGraticuleStyle.IsGridVisible() => m_IsGridVisible;

	bool IGraticuleStyle.IsLabelVisible() => m_IsLabelVisible;

	bool IGraticuleStyle.IsAxisVisible() => m_IsAxisVisible;

	bool IGraticuleStyle.IsLegendVisible() => m_IsLegendVisible;

	bool IGraticuleStyle.IsTickVisible() => m_IsTickVisible;

	bool IGraticuleStyle.IsSnapEnabled() => m_IsSnapEnabled;

	bool IGraticuleStyle.IsOutlineVisible() => m_IsOutlineVisible;

	bool IGraticuleStyle.IsShadowEnabled() => m_IsShadowEnabled;

	public double GetOpacity() => m_Opacity;

	private void SetOpacityValue(double value)
	{
		m_Opacity = value;
	}

	Color IGraticuleStyle.GetPrimaryColor() => m_PrimaryColor;

	Color IGraticuleStyle.GetSecondaryColor() => m_SecondaryColor;

	Color IGraticuleStyle.GetBackgroundColor() => m_BackgroundColor;

	public double GetScale() => m_Scale;

	public Color GraticuleColor => m_GraticuleColor;

	/// <summary>
	/// An unchanged value returns early, so repeating the same flag causes no redisplay.
	/// </summary>
	void IGraticuleStyle.SetGridVisible(bool value)
	{
		if (m_IsGridVisible != value)
		{
			m_IsGridVisible = value;
			RedisplayAfter();
		}
	}

	void IGraticuleStyle.SetLabelVisible(bool value)
	{
		if (m_IsLabelVisible != value)
		{
			m_IsLabelVisible = value;
			RedisplayAfter();
		}
	}

	void IGraticuleStyle.SetAxisVisible(bool value)
	{
		if (m_IsAxisVisible != value)
		{
			// Axis visibility skips redisplay and sets the palette scale directly: 0.5 when shown,
			// 1 when hidden.
			var visibility = value ? 0.5f : 1;
			m_IsAxisVisible = value;
			m_PaletteSettings.SetScale(visibility);
		}
	}

	void IGraticuleStyle.SetLegendVisible(bool value)
	{
		if (m_IsLegendVisible != value)
		{
			m_IsLegendVisible = value;
			RedisplayAfter();
		}
	}

	void IGraticuleStyle.SetTickVisible(bool value)
	{
		if (m_IsTickVisible != value)
		{
			m_IsTickVisible = value;
			RedisplayAfter();
		}
	}

	void IGraticuleStyle.SetSnapEnabled(bool value)
	{
		if (m_IsSnapEnabled != value)
		{
			m_IsSnapEnabled = value;
			RedisplayAfter();
		}
	}

	void IGraticuleStyle.SetOutlineVisible(bool value)
	{
		if (m_IsOutlineVisible != value)
		{
			m_IsOutlineVisible = value;
			RedisplayAfter();
		}
	}

	void IGraticuleStyle.SetShadowEnabled(bool value)
	{
		if (m_IsShadowEnabled != value)
		{
			m_IsShadowEnabled = value;
			RedisplayAfter();
		}
	}

	void IGraticuleStyle.SetOpacity(double value)
	{
		if (GetOpacity() != value)
		{
			SetOpacityValue(value);

			// Opacity is only sent to the palette under the outline flag, so the redisplay is only
			// needed when that flag is on.
			if (m_IsOutlineVisible)
			{
				RedisplayAfter();
			}
		}
	}

	void IGraticuleStyle.SetPrimaryColor(Color value)
	{
		if (m_PrimaryColor != value)
		{
			m_PrimaryColor = value;

			if (m_IsOutlineVisible)
			{
				RedisplayAfter();
			}
		}
	}

	void IGraticuleStyle.SetSecondaryColor(Color value)
	{
		if (m_SecondaryColor != value)
		{
			m_SecondaryColor = value;

			if (m_IsOutlineVisible)
			{
				RedisplayAfter();
			}
		}
	}

	void IGraticuleStyle.SetBackgroundColor(Color value)
	{
		if (m_BackgroundColor != value)
		{
			m_BackgroundColor = value;

			// The background color is only sent to the palette while ticks are visible.
			if (m_IsTickVisible)
			{
				RedisplayAfter();
			}
		}
	}

	void IGraticuleStyle.SetColorStops(IReadOnlyList<Tuple<Color, double>> value)
	{
		// Each value is narrowed from double to float, and the list is replaced without an
		// equality check, unlike the flag setters.
		m_ColorStops = value.Select(x => new Tuple<Color, float>(x.Item1, (float) x.Item2)).ToList();

		if (m_IsSnapEnabled)
		{
			RedisplayAfter();
		}
	}

	void IGraticuleStyle.SetColorBands(IReadOnlyList<Tuple<Color, Angle>> value)
	{
		// Band angles are stored as degrees in float.
		m_ColorBands = value.Select(x => new Tuple<Color, float>(x.Item1, (float) x.Item2.ToDegrees())).ToList();

		if (m_IsLegendVisible)
		{
			RedisplayAfter();
		}
	}

	void IGraticuleStyle.SetHighlightColor(Color value)
	{
		// No change check here: the color is stored, and a redisplay follows whenever shadow is
		// enabled.
		m_GraticuleColor = value;

		if (m_IsShadowEnabled)
		{
			RedisplayAfter();
		}
	}

	void IGraticuleStyle.SetScaleFactor(double value)
	{
		// The scale is the absolute product of the third pattern's X and the factor. For example,
		// X −4 with factor 0.5 gives 2; this value drives the shadow lighting.
		var scale = Math.Abs(m_BoundsProvider.GetPatternC().X*value);
		m_Scale = scale;

		if (m_IsShadowEnabled)
		{
			RedisplayAfter();
		}
	}

	/// <summary>
	/// Every flag except label visibility is cleared, so the redisplay that follows sends only
	/// SetOptions.
	/// </summary>
	void ExtentSource.Invalidate()
	{
		m_IsGridVisible = false;
		m_IsAxisVisible = false;
		m_IsLegendVisible = false;
		m_IsTickVisible = false;
		m_IsSnapEnabled = false;
		m_IsOutlineVisible = false;
		m_IsShadowEnabled = false;

		RedisplayAfter();
	}

	private void RedisplayAfter()
	{
		// With the legend flag on, the degree-based bands go to the palette's SetColorStops; with
		// snap on, the stops go to SetColorBands.
		if (m_IsLegendVisible)
		{
			m_PaletteSettings.SetColorStops(m_ColorBands);
		}

		if (m_IsSnapEnabled)
		{
			m_PaletteSettings.SetColorBands(m_ColorStops);
		}

		if (m_IsOutlineVisible)
		{
			m_PaletteSettings.SetGradient(m_PrimaryColor, m_SecondaryColor);
			m_PaletteSettings.SetOpacity((float)GetOpacity());
		}

		// The range from the first two patterns is sent when any of snap, outline or shadow is on.
		if (m_IsSnapEnabled || m_IsOutlineVisible || m_IsShadowEnabled)
		{
			m_PaletteSettings.SetRange(m_BoundsProvider.GetPatternA(), m_BoundsProvider.GetPatternB());
		}

		if (m_IsTickVisible)
		{
			m_PaletteSettings.SetColor(m_BackgroundColor);
		}

		if (m_IsShadowEnabled)
		{
			var patternA = m_BoundsProvider.GetPatternA();
			var patternB = m_BoundsProvider.GetPatternB();
			var factor = m_BoundsProvider.GetPatternC();
			// The offset is the first pattern's remainder within one scaled step of the second,
			// times the third. For example, A.X 25, scale 2 and B.X 10 give 25 % 20 = 5, and a
			// factor of 3 gives 15. A scale of zero makes the remainder NaN.
			var offsetX = patternA.X % (m_Scale*patternB.X)*factor.X;
			var offsetY = patternA.Y % (m_Scale*patternB.Y)*factor.Y;

			m_PaletteSettings.SetLighting((float)m_Scale, (float)offsetX, (float)offsetY, m_GraticuleColor);
		}

		// This comes last, so the palette receives the full flag set after the values those flags
		// rely on.
		m_PaletteSettings.SetOptions(m_IsOutlineVisible, m_IsLegendVisible, m_IsSnapEnabled, m_IsTickVisible,
			m_IsGridVisible, m_IsLabelVisible, m_IsShadowEnabled);
	}
}
