/// <summary>
/// An item with a clip polygon or anchor points that an ItemVisitor3 can read and change.
/// </summary>
internal interface AnchorSource
{
    void Accept(ItemVisitor3 visitor);
}
