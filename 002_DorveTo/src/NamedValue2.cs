/// <summary>
/// A named option of an interactive sign-in request, such as whether to prompt; Default leaves it
/// to the sign-in service.
/// </summary>
internal sealed class NamedValue2
{
    public static readonly NamedValue2 Default = new NamedValue2("default");

    private readonly string value;

    private NamedValue2(string value)
    {
        this.value = value;
    }

    public string GetValue()
    {
        return value;
    }
}
