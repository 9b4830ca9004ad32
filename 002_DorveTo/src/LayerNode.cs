using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.Property;

/// <summary>
/// A stockpile: a volume over a clip polygon, filled in the colour of its material. Its drawn parts
/// and outline are held beside the stored values.
/// </summary>
internal sealed class LayerNode : FillElement, IScopedItem
{
    private List<IVisibleElement> parts = new List<IVisibleElement>();
    private IVisibleColorItem highlight;

    public LayerNode(params ItemProperty[] properties) : base(properties)
    {
    }

    /// <summary>
    /// The material; null when none is chosen.
    /// </summary>
    public int? GetOptionalIndex() => (int?)GetProperties()[PropertyType.StockpileMaterial].Value;

    public void SetStockpileMaterial(int? value) => GetProperties()[PropertyType.StockpileMaterial].Value = value;

    public List<IVisibleElement> GetParts() => parts;

    public void SetParts(List<IVisibleElement> value) => parts = value;

    public IVisibleColorItem GetHighlight() => highlight;

    public void SetHighlight(IVisibleColorItem value) => highlight = value;

    /// <summary>
    /// The filled areas lie just under the terrain, as the other drawn areas do.
    /// </summary>
    public float GetOffset() => -0.1f;

    public LineThickness GetLineThickness() => LineThickness.Normal;

    /// <summary>
    /// The outline's alpha while a material is selected: about half transparent.
    /// </summary>
    public byte GetOpacity() => 128;

    public override Type GetValueType() => typeof(IScopedItem);

    public override void Accept(ItemVisitorBase2 visitor) => visitor.Visit((IScopedItem)this);

    protected override void Accept(ItemVisitor3 visitor) => visitor.VisitAnnotation(this);

    protected override void Accept(ItemVisitor2 visitor) => visitor.Visit((IScopedItem)this);
}
