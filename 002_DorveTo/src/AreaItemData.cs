using System;
using DorveTo.Core.Common.Domain.Property;

/// <summary>
/// A water-level area whose values live in the base property store; the arrow drawn for it is held
/// beside them and not stored.
/// </summary>
internal sealed class AreaItemData : VisibilityItem, AreaResult
{
    private ILayerStyle arrow;

    public AreaItemData(params ItemProperty[] properties) : base(properties)
    {
    }

    public double GetWaterLevel() => (double)GetProperties()[PropertyType.WaterLevel].Value;

    public void SetWaterLevel(double value) => GetProperties()[PropertyType.WaterLevel].Value = value;

    public ReadOnlyPointList GetClipPolygon() => (ReadOnlyPointList)GetProperties()[PropertyType.ClipPolygon].Value;

    public void SetClipPolygon(ReadOnlyPointList value) => GetProperties()[PropertyType.ClipPolygon].Value = value;

    public ILayerStyle GetArrow() => arrow;

    public void SetArrow(ILayerStyle value) => arrow = value;

    public override Type GetValueType() => typeof(AreaResult);

    void AnchorSource.Accept(ItemVisitor3 visitor) => visitor.VisitArea(this);

    protected override void Accept(ItemVisitor2 visitor) => visitor.Visit(this);
}
