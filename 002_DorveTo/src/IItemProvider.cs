/// <summary>
/// Contract that gets the current layer, enables layers and reads frames by index.
/// </summary>
internal interface IItemProvider
{
    IStyledLayer GetCurrentItem();
    void SetItemEnabled(IStyledLayer layer, bool enabled);
    ReadOnlyFrameList GetFrames(IStyledLayer layer, int index);
}
