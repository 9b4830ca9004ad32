/*
 * A plain bag for measurement styling: line and text colour, text size and slope display style,
 * with no logic or defaults.
 */
namespace DorveTo.Engine.Feature.Contract.Feature.Measure
{
	using DorveTo.Core.Common.Domain.Drawing;
	using DorveTo.Core.Common.Toolkit.Color;

	internal class MeasurementStylingSettings
	{
		public Color LineColor { get; set; }

		public Color TextColor { get; set; }

		public TextSize TextSize { get; set; }

		public SlopeMeasurementStyle SlopeMeasurementStyle { get; set; }
	}
}
