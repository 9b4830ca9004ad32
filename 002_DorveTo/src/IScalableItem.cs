/// <summary>
/// Combines many item roles and adds the Z offset (GetOffsetZ).
/// </summary>
internal interface IScalableItem : IAttachable2, IDocumentPart, IDescribable, IInputStatus, IVisibleItem, IPropertyProvider, AnchorSource
{
    double GetOffsetZ();
}
