/// <summary>
/// An item with a clip polygon or anchor points that an ItemVisitor3 can read and change.
/// </summary>
internal interface AnchorSource
{
    ReadOnlyPointList GetClipPolygon();

    void Accept(ItemVisitor3 visitor);
}
