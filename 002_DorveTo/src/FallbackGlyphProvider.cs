using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

/// <summary>
/// Maps characters to rendered glyphs, taking each from the first loaded typeface that contains it.
/// </summary>
internal sealed class FallbackGlyphProvider : ICharMapper
{
	private readonly IReadOnlyList<GlyphTypeface> _glyphTypefaces;

	/// <summary>
	/// Each group adds at most one typeface, the first family in it that loads; list order sets
	/// lookup priority and the system default font comes last.
	/// </summary>
	public FallbackGlyphProvider()
	{
		List<GlyphTypeface> typefaces = new List<GlyphTypeface>();
		TryAddFirstAvailable(typefaces, new List<string> { StringResolver.ResolveString(-1973148763), StringResolver.ResolveString(-1973148747) });
		TryAddFirstAvailable(typefaces, new List<string> { StringResolver.ResolveString(-1973148743), StringResolver.ResolveString(-1973148854), StringResolver.ResolveString(-1973148833) });
		TryAddFirstAvailable(typefaces, new List<string> { StringResolver.ResolveString(-1973148818), StringResolver.ResolveString(-1973148806), StringResolver.ResolveString(-1973148914), StringResolver.ResolveString(-1973148898) });
		TryAddFirstAvailable(typefaces, new List<string> { StringResolver.ResolveString(-1973148893), StringResolver.ResolveString(-1973148876), StringResolver.ResolveString(-1973148477) });
		TryAddFirstAvailable(typefaces, new List<string> { StringResolver.ResolveString(-1973148461), StringResolver.ResolveString(-1973148440) });
		TryAddFirstAvailable(typefaces, new List<string> { StringResolver.ResolveString(-1973148422), StringResolver.ResolveString(-1973148532), StringResolver.ResolveString(-1973148527) });
		TryAddFirstAvailable(typefaces, new List<string> { System.Drawing.SystemFonts.DefaultFont.FontFamily.Name });
		_glyphTypefaces = typefaces;
	}

	GlyphRecord ICharMapper.MapChar(char tc)
	{
		ushort code = Convert.ToUInt16(tc);
		GlyphTypeface typeface = null;
		for (int i = 0; i < _glyphTypefaces.Count; i++)
		{
			if (_glyphTypefaces[i].CharacterToGlyphMap.ContainsKey(code))
			{
				typeface = _glyphTypefaces[i];
				break;
			}
		}
		// A character no loaded typeface covers yields null rather than an exception.
		if (typeface == null)
		{
			return null;
		}
		ushort glyphIndex = typeface.CharacterToGlyphMap[code];
		double advanceWidth = typeface.AdvanceWidths[glyphIndex];
		double leftSideBearing = typeface.LeftSideBearings[glyphIndex];
		double bottomSideBearing = typeface.BottomSideBearings[glyphIndex];
		ValueTuple<byte[], int, int> rendered = RenderGlyph(typeface, glyphIndex);
		return new GlyphRecord(tc, rendered.Item1, rendered.Item2, rendered.Item3, (float)advanceWidth, (float)leftSideBearing, (float)bottomSideBearing);
	}

	private static bool TryAddFirstAvailable(List<GlyphTypeface> typefaces, IReadOnlyList<string> familyNames)
	{
		foreach (string familyName in familyNames)
		{
			GlyphTypeface typeface = LoadGlyphTypeface(familyName);
			if (typeface == null)
			{
				continue;
			}
			typefaces.Add(typeface);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Any failure while loading a family counts as unavailable, so a missing font only skips that
	/// candidate.
	/// </summary>
	private static GlyphTypeface LoadGlyphTypeface(string familyName)
	{
		try
		{
			Typeface typeface = new Typeface(new FontFamily(familyName), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
			GlyphTypeface glyphTypeface;
			if (typeface.TryGetGlyphTypeface(out glyphTypeface))
			{
				return glyphTypeface;
			}
		}
		catch (Exception)
		{
		}
		return null;
	}

	/// <summary>
	/// Draws the outline at 55 units into a fixed 64 by 64 bitmap and returns RGBA bytes with the
	/// size.
	/// </summary>
	private static ValueTuple<byte[], int, int> RenderGlyph(GlyphTypeface typeface, ushort glyphIndex)
	{
		int width = 64;
		int height = 64;
		Geometry outline = typeface.GetGlyphOutline(glyphIndex, 55d, 1d);
		double baselineToBottom = typeface.DistancesFromHorizontalBaselineToBlackBoxBottom[glyphIndex];
		DrawingVisual visual = new DrawingVisual();
		using (DrawingContext context = visual.RenderOpen())
		{
			// Shifts down so the glyph's black-box bottom sits on the bitmap's bottom edge: offset
			// is 64 minus 55 times the baseline-to-bottom distance.
			context.PushTransform(new TranslateTransform(0d, height - 55d * baselineToBottom));
			Pen pen = new Pen(new SolidColorBrush(Colors.Black), 1d);
			context.DrawGeometry(Brushes.White, pen, outline);
			context.Pop();
		}
		RenderTargetBitmap target = new RenderTargetBitmap(width, height, 96d, 96d, PixelFormats.Pbgra32);
		target.Render(visual);
		MemoryStream stream = new MemoryStream();
		PngBitmapEncoder encoder = new PngBitmapEncoder();
		encoder.Frames.Add(BitmapFrame.Create(target));
		encoder.Save(stream);
		// The PNG round trip lets System.Drawing read the pixels.
		return new ValueTuple<byte[], int, int>(BitmapToRgbaSquare(new System.Drawing.Bitmap(stream)), width, height);
	}

	/// <summary>
	/// Row-major, four bytes per pixel in R, G, B, A order; a 64 by 64 bitmap gives 16384 bytes.
	/// </summary>
	private static byte[] BitmapToRgbaSquare(System.Drawing.Bitmap bitmap)
	{
		byte[] pixels = new byte[bitmap.Height * bitmap.Width * 4];
		int offset = 0;
		for (int y = 0; y < bitmap.Height; y++)
		{
			for (int x = 0; x < bitmap.Width; x++)
			{
				System.Drawing.Color color = bitmap.GetPixel(x, y);
				pixels[offset++] = color.R;
				pixels[offset++] = color.G;
				pixels[offset++] = color.B;
				pixels[offset++] = color.A;
			}
		}
		return pixels;
	}
}
