/// <summary>
/// Sets visible, selected and locked state through overloads that each take a bool. The overload is
/// chosen by the item's static type at compile time. Visibility covers four item interfaces,
/// selection three and locking four. Only IPlottedItem and IActiveSelectionView accept all three
/// flags. An object implementing two matching interfaces needs a cast, or the call is ambiguous.
/// </summary>
internal interface DrawingLayer
{
    void SetVisible(
        IPlottedItem item,
        bool value);
    void SetVisible(
        IActiveSelectionView item,
        bool value);
    void SetVisible(
        IVisibleElement item,
        bool value);
    void SetVisible(
        IVisibleColorItem item,
        bool value);
    void SetSelected(
        IPlottedItem item,
        bool value);
    void SetSelected(
        IActiveSelectionView item,
        bool value);
    void SetSelected(
        IVisibleElement item,
        bool value);
    void SetLocked(
        IPlottedItem item,
        bool value);
    void SetLocked(
        IActiveSelectionView item,
        bool value);
    void SetLocked(
        ChildItem item,
        bool value);
    void SetLocked(
        ILayerStyle item,
        bool value);
}
