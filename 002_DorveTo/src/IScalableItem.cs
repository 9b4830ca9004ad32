/// <summary>
/// Combines many item roles and adds a numeric weight.
/// </summary>
internal interface IScalableItem : IAttachable2, IDocumentPart, IDescribable, IInputStatus, IVisibleItem, IPropertyProvider, AnchorSource
{
    double GetWeight();
}
