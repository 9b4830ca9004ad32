/// <summary>
/// A regular expression node: its pattern and its options, each written as a string.
/// </summary>
internal sealed class RegexValue : ObjectNode
{
    private readonly TypedSetting pattern;
    private readonly TypedSetting options;

    public RegexValue(string pattern, string options)
    {
        this.pattern = new TypedSetting(pattern, false);
        this.options = new TypedSetting(options, false);
    }

    public TypedSetting GetPattern()
    {
        return pattern;
    }

    public TypedSetting GetOptions()
    {
        return options;
    }

    public override NodeKind GetKind()
    {
        return NodeKind.Regex;
    }
}
