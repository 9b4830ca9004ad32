/// <summary>
/// One sub-item of a progress window: its key and the caption shown for it.
/// </summary>
internal sealed class ItemDescriptor
{
    private readonly string title;

    public ItemDescriptor(int key, string title)
    {
        Key = key;
        this.title = title;
    }

    public int Key { get; }

    public string GetTitle()
    {
        return title;
    }
}
