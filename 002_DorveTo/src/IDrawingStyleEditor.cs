/*
 * Contract for reading a drawing style and changing it one part at a time: fill, stroke, label and
 * halo colors, point size and shape, line and outline thickness, opacity, visibility and lock
 * state. Every member returns a Task, so callers await each change.
 */
using System.Threading.Tasks;

internal interface IDrawingStyleEditor
{
    Task<DorveTo.Engine.Feature.Contract.Feature.Drawing.DrawStylingSettings> GetDrawingStyle();
    Task UpdateBaseFillColorAsync(DorveTo.Core.Common.Toolkit.Color.Color color);
    Task SetPointSize(DorveTo.Core.Common.Domain.Drawing.PointSymbolSize size);
    Task SetPointShape(DorveTo.Core.Common.Domain.Drawing.PointSymbolShape shape);
    Task SetStrokeColor(DorveTo.Core.Common.Toolkit.Color.Color color);
    Task SetLineThickness(DorveTo.Core.Common.Domain.Drawing.LineThickness thickness);
    Task SetLabelColor(DorveTo.Core.Common.Toolkit.Color.Color color);
    Task SetOutlineThickness(DorveTo.Core.Common.Domain.Drawing.LineThickness thickness);
    Task SetHaloColor(DorveTo.Core.Common.Toolkit.Color.Color color);
    /// <summary>
    /// The contract sets no range on opacity.
    /// </summary>
    Task SetOpacity(double opacity);
    Task SetVisible(bool visible);
    Task SetLocked(bool locked);
}
