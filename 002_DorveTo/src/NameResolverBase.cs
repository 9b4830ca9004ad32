/// <summary>
/// Gives subclasses three optional paths that call their ApplyTransform. Each path is gated by its
/// own mutable flag, and all three flags start false.
/// </summary>
internal abstract class NameResolverBase
{
    private bool bypassed;
    private bool deferred;
    private bool forced;

    protected abstract string ApplyTransform(string value);

    public bool GetBypassed()
    {
        return bypassed;
    }
    public void SetBypassed(bool value)
    {
        bypassed = value;
    }
    public bool GetDeferred()
    {
        return deferred;
    }
    public void SetDeferred(bool value)
    {
        deferred = value;
    }
    public bool GetForced()
    {
        return forced;
    }
    public void SetForced(bool value)
    {
        forced = value;
    }

    /// <summary>
    /// The value is transformed unless flag is true and forced is off. For example, flag true with
    /// forced false returns the value unchanged, while flag false always transforms it.
    /// </summary>
    public virtual string ResolveWithFlag(string value, bool flag)
    {
        if (!flag || GetForced())
        {
            return ApplyTransform(value);
        }
        return value;
    }

    /// <summary>
    /// Returns the value untouched until SetDeferred(true) has been called.
    /// </summary>
    public virtual string ResolveIfDeferred(string value)
    {
        if (GetDeferred())
        {
            return ApplyTransform(value);
        }
        return value;
    }

    /// <summary>
    /// Returns the value untouched until SetBypassed(true) has been called.
    /// </summary>
    public virtual string ResolveIfBypassed(string value)
    {
        if (GetBypassed())
        {
            return ApplyTransform(value);
        }
        return value;
    }
}
