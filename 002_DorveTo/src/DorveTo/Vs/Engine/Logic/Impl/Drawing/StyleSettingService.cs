/*
 * Exposes a DrawingStyle through the DefaultStyles interface. Each member is an explicit interface
 * implementation, so it is reachable only through a DefaultStyles reference. Every getter reads
 * the held DrawingStyle on each access, so later changes to that object show up at once.
 */
namespace DorveTo.Vs.Engine.Logic.Impl.Drawing
{
	using DorveTo.Core.Common.Domain.Drawing;
	using DorveTo.Core.Common.Toolkit.Color;

	internal class StyleSettingService : DefaultStyles
	{
		private readonly DrawingStyle _drawSetting;

		public StyleSettingService(DrawingStyle drawingStylingNamingSettingService) 
			=> _drawSetting = drawingStylingNamingSettingService;

		PointSymbolShape DefaultStyles.PointSymbolShape => _drawSetting.PointSymbolShape;

		PointSymbolSize DefaultStyles.PointSymbolSize => _drawSetting.PointSymbolSize;

		Color DefaultStyles.PointSymbolColor => _drawSetting.PointSymbolColor;

		/// <summary>
		/// The plain line colour comes from the temporary line segment colour, not from
		/// PolylineColor, which feeds PolyLineColor below.
		/// </summary>
		Color DefaultStyles.LineColor => _drawSetting.TemporaryLineSegmentColor;

		Color DefaultStyles.PolyLineColor => _drawSetting.PolylineColor;

		LineThickness DefaultStyles.PolyLineThickness => _drawSetting.PolyLineThickness;

		Color DefaultStyles.TinLineColor => _drawSetting.TinLineColor;

		LineThickness DefaultStyles.TinLineThickness => _drawSetting.TinLineThickness;

		bool DefaultStyles.ShowSurfaceTin => _drawSetting.ShowSurfaceTin;

		bool DefaultStyles.ShowSurfaceContours => _drawSetting.ShowSurfaceContours;

		Color DefaultStyles.ContourLineColor => _drawSetting.ContourLineColor;

		double DefaultStyles.ContourInterval => _drawSetting.ContourInterval;

		/// <summary>
		/// The two measurement values are fixed and ignore the DrawingStyle, so changing the
		/// drawing style never alters them.
		/// </summary>
		Color DefaultStyles.MeasureLineColor => Colors.Yellow;

		TextSize DefaultStyles.MeasureTextSize => TextSize.Normal;
	}
}
