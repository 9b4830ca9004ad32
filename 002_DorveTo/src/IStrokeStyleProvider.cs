/// <summary>
/// Adds stroke data to items that are also visible, carry properties and override styles: a stroke
/// style sequence, a color, a width and an enabled flag.
/// </summary>
interface IStrokeStyleProvider : IVisibleItem, IPropertyProvider, IStyleOverride {
    ItemSequence GetStrokeStyle();
    DorveTo.Core.Common.Toolkit.Color.Color GetStrokeColor();
    DorveTo.Core.Common.Domain.Drawing.LineThickness Width {
        get;
    }
    bool IsStrokeEnabled();
}
