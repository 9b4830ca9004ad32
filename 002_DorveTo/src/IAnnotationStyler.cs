using Color = DorveTo.Core.Common.Toolkit.Color.Color;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Engine.Feature.Contract.Feature.Annotation;
using System.Threading.Tasks;
using System;

/// <summary>
/// Shows, hides and styles the annotations of the drawing. The six switches, in order, are the
/// name, elevation, XY, volume, difference and area annotations.
/// </summary>
internal interface IAnnotationStyler
{
    Task ApplySelectedItemStylesAsync(Boolean visible);

    Task ApplyAllStylesAsync(Boolean visible);

    Task ApplyPendingStylesAsync(Boolean visible);

    Task ApplyNestedStylesAsync(Boolean visible);

    Task ApplyAnnotationStylesAsync(Boolean visible);

    Task ApplyBatchStylesAsync(Boolean filled);

    Task ScaleAnnotationSizesAsync(Double size);

    Task<AnnotationStylingSettings> BuildStylingSettingsAsync();

    Task ApplyTextColorAsync(Color color);

    Task ApplyTextSizeAsync(TextSize size);
}
