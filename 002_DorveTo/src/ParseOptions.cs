using System;

internal sealed class ParseOptions
{
    private ParamFlag mode;
    private FormatKind kind;
    private StringComparison comparison;

    /// <summary>
    /// Mode and kind default to 0. Comparison defaults to Ordinal.
    /// </summary>
    public ParseOptions()
    {
        comparison = StringComparison.Ordinal;
    }

    public ParamFlag GetMode()
    {
        return mode;
    }

    public void SetMode(ParamFlag value)
    {
        // Accepts only the underlying values 0 to 3. Kind below accepts only 0 and 1.
        if ((int)value < 0 || (int)value > 3)
        {
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973378538));
        }
        mode = value;
    }

    public FormatKind GetKind()
    {
        return kind;
    }

    public void SetKind(FormatKind value)
    {
        if ((int)value < 0 || (int)value > 1)
        {
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973378531));
        }
        kind = value;
    }

    public StringComparison GetComparison()
    {
        return comparison;
    }

    public void SetComparison(StringComparison value)
    {
        // The bounds cover all six StringComparison values, so only undefined values are rejected.
        if (value < StringComparison.CurrentCulture || value > StringComparison.OrdinalIgnoreCase)
        {
            throw new ArgumentOutOfRangeException(StringResolver.ResolveString(-1973378528));
        }
        comparison = value;
    }
}
