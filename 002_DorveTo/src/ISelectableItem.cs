/// <summary>
/// Holds three references fixed at construction and returns each unchanged; there are no null
/// checks.
/// </summary>
internal sealed class ISelectableItem
{
    private readonly IFlagProvider2 flagProvider;
    private readonly Vector32 vector;
    private readonly ColorScheme colorScheme;

    public ISelectableItem(IFlagProvider2 a, Vector32 b, ColorScheme c)
    {
        this.flagProvider = a;
        this.vector = b;
        this.colorScheme = c;
    }

    public IFlagProvider2 GetStore() =>
        this.flagProvider;

    public Vector32 GetConverter() =>
        this.vector;

    public ColorScheme GetValidator() =>
        this.colorScheme;
}
