/// <summary>
/// Takes drawn objects off the map: each Visit removes the object that stands behind the handle.
/// </summary>
internal interface GraphicsLayer
{
    void Visit(IFlagProvider2 item);

    void Visit(IPlottedItem item);

    void Visit(IActiveSelectionView item);

    void Visit(IVisibleElement item);

    void Visit(CircleShape item);

    void Visit(ChildItem item);

    void Visit(ILayerStyle item);

    void Visit(IVisibleColorItem item);
}
