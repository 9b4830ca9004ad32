/// <summary>
/// Shows or hides items through one ApplyVisibility overload per item type. Only the IPointSymbol
/// overload also takes an IFlagProvider2. The compiler chooses the overload from the argument's
/// static type.
/// </summary>
internal interface IItemVisibility
{
    void ApplyVisibility(IStrokeStyleProvider item, bool visible);
    void ApplyVisibility(IStyledItem item, bool visible);
    void ApplyVisibility(PointElement item, bool visible);
    void ApplyVisibility(IPointSymbol item, IFlagProvider2 flags, bool visible);
    void ApplyVisibility(IMarkerStyle item, bool visible);
    void ApplyVisibility(IScopedItem item, bool visible);
    void ApplyVisibility(IStyledLayer item, bool visible);
}
