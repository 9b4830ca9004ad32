/// <summary>
/// An item that the item visitors can visit.
/// </summary>
internal interface AnchorSource
{
    void Accept(ItemVisitor3 visitor);
}
