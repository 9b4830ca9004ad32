using System.Collections.Generic;

/// <summary>
/// Shows or hides the drawn parts of an item on the drawing layer, the parts ReformatVisitor
/// reaches; the change applier's add step.
/// </summary>
internal sealed class StyleUpdateVisitor : ReformatVisitor
{
    public StyleUpdateVisitor(DrawingLayer layer, IObjectSource source, IReadOnlyCollection<IFlagProvider2> selection, bool visible)
        : base(layer, source, selection, visible)
    {
    }

    protected override void Apply(DrawingLayer layer, IPlottedItem item, bool value) => layer.SetVisible(item, value);

    protected override void Apply(DrawingLayer layer, IActiveSelectionView item, bool value) => layer.SetVisible(item, value);
}
