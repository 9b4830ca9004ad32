/// <summary>
/// One item of a progress window: its key and its title.
/// </summary>
internal sealed class ItemDescriptor
{
    private readonly string _title;

    public ItemDescriptor(int key, string title)
    {
        Key = key;
        _title = title;
    }

    public int Key { get; }

    public string GetTitle() => _title;
}
