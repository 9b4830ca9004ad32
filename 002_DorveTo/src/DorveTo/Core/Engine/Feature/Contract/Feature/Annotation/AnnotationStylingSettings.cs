/*
 * Holds the text color and text size for styling an annotation, both settable with no checks.
 */
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;

namespace DorveTo.Core.Engine.Feature.Contract.Feature.Annotation
{
	internal class AnnotationStylingSettings
	{
		public Color TextColor { get; set; }

		public TextSize TextSize { get; set; }
	}
}
