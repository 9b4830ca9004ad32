/// <summary>
/// A value shown in a message as its display text (MessageFormatter2.FormatObjects formats two of
/// them through ToString).
/// </summary>
internal readonly struct DisplayValue
{
    private readonly string text;

    public DisplayValue(string text)
    {
        this.text = text;
    }

    public override string ToString() => text ?? string.Empty;
}
