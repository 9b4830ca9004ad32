/*
 * Plain settings bags for the drawing feature, holding the colours, point symbol shape and size,
 * line thicknesses and contour interval, plus two switches for showing a surface's TIN and
 * contours. The class has no logic, so any defaults or range checks must come from whoever fills
 * it.
 */
namespace DorveTo.Engine.Feature.Contract.Feature.Drawing
{
	using DorveTo.Core.Common.Domain.Drawing;
	using DorveTo.Core.Common.Toolkit.Color;

	internal class DrawStylingSettings
	{
		public Color PointSymbolColor { get; set; }

		public PointSymbolShape PointSymbolShape { get; set; }

		public PointSymbolSize PointSymbolSize { get; set; }

		public Color LineColor { get; set; }

		public LineThickness LineThickness { get; set; }

		public Color TinLineColor { get; set; }

		public Color ContourLineColor { get; set; }

		public double ContourInterval { get; set; }

		public LineThickness TinLineThickness { get; set; }

		public bool ShowSurfaceTin { get; set; }

		public bool ShowSurfaceContours { get; set; }
	}
}
