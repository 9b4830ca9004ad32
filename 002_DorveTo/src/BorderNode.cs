using System;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// An image layer read from a file (an orthophoto): its transparency, the colour taken as no data
/// with its tolerance, and the polygon it is clipped to, all in the property table.
/// </summary>
internal sealed class BorderNode : VisibilityItem, IColorLayer
{
    public BorderNode(params ItemProperty[] properties) : base(properties)
    {
    }

    public TextFlag GetValidatedFile() => (TextFlag)GetProperties()[PropertyType.ValidatedFileName].Value;

    public void SetValidatedFile(TextFlag value) => GetProperties()[PropertyType.ValidatedFileName].Value = value;

    public string GetValidatedFileText() => GetValidatedFile().GetText();

    public bool GetValidatedFileFlag() => GetValidatedFile().GetFlag();

    public int GetReadOrder() => (int)GetProperties()[PropertyType.ReadOrder].Value;

    public void SetReadOrder(int value) => GetProperties()[PropertyType.ReadOrder].Value = value;

    public float GetImageTransparency() => (float)GetProperties()[PropertyType.ImageTransparency].Value;

    public void SetImageTransparency(float value) => GetProperties()[PropertyType.ImageTransparency].Value = value;

    public Color NoDataColor
    {
        get => (Color)GetProperties()[PropertyType.ImageNoDataColor].Value;
        set => GetProperties()[PropertyType.ImageNoDataColor].Value = value;
    }

    /// <summary>
    /// The no-data tolerance.
    /// </summary>
    public byte GetNoDataTolerance() => (byte)GetProperties()[PropertyType.ImageNoDataTolerance].Value;

    public void SetNoDataTolerance(byte value) => GetProperties()[PropertyType.ImageNoDataTolerance].Value = value;

    public ReadOnlyPointList GetClipPolygon() => (ReadOnlyPointList)GetProperties()[PropertyType.ClipPolygon].Value;

    public void SetClipPolygon(ReadOnlyPointList value) => GetProperties()[PropertyType.ClipPolygon].Value = value;

    public override Type GetValueType() => typeof(IColorLayer);

    public void Accept(NodeVisitor visitor) => visitor.Visit(this);

    void AnchorSource.Accept(ItemVisitor3 visitor) => visitor.VisitColorLayer(this);

    protected override void Accept(ItemVisitor2 visitor) => visitor.Visit((IColorLayer)this);
}
