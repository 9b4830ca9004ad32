using System;
using App.Views;

internal class SelectionState : TypedBinding2
{
    private TypedBinding2 primary;
    private TypedBinding2 secondary;
    private ValueSerializer source;
    private bool? visible;
    private LogLevel? maximumSize;
    private CachePriority? minimumSize;

    internal SelectionState(Type type)
        : base(type)
    {
    }

    internal TypedBinding2 Primary()
    {
        return primary;
    }

    /// <summary>
    /// Secondary is derived from Primary and has no setter of its own: it mirrors Primary only when
    /// the bound type is sealed, and is null otherwise or when Primary is null.
    /// </summary>
    internal void SetPrimary(TypedBinding2 value)
    {
        primary = value;
        if (primary != null)
        {
            secondary = ReflectionExtensions.IsSealedType(primary.UnderlyingType) ? primary : null;
            return;
        }

        secondary = null;
    }

    internal TypedBinding2 Secondary()
    {
        return secondary;
    }

    public ValueSerializer Source()
    {
        return source;
    }

    public void SetSource(ValueSerializer value)
    {
        source = value;
    }

    public bool? IsVisible()
    {
        return visible;
    }

    public void SetVisible(bool? value)
    {
        visible = value;
    }

    public LogLevel? MaximumSize()
    {
        return maximumSize;
    }

    public void SetMaximumSize(LogLevel? value)
    {
        maximumSize = value;
    }

    public CachePriority? MinimumSize()
    {
        return minimumSize;
    }

    public void SetMinimumSize(CachePriority? value)
    {
        minimumSize = value;
    }
}
