using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Domain.Property;
using DorveTo.Core.Common.Domain.Surface;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// A terrain modifier: a TIN that replaces, clips or crops the terrain under it. Its outline is
/// drawn as filled areas with a dimension around them, held beside the stored values.
/// </summary>
internal sealed class BranchItemModel : VisibilityItem, ITerrainSource
{
    private List<IVisibleElement> areas = new List<IVisibleElement>();
    private IVisibleColorItem dimension;
    private bool isSelected;

    public BranchItemModel(params ItemProperty[] properties) : base(properties)
    {
    }

    public Surface2 GetTerrainSource() => (Surface2)GetProperties()[PropertyType.Tin].Value;

    public TinTerrainModifierType GetModifierType() => (TinTerrainModifierType)GetProperties()[PropertyType.TinTerrainModifierType].Value;

    public int GetReadOrder() => (int)GetProperties()[PropertyType.ReadOrder].Value;

    public void SetReadOrder(int value) => GetProperties()[PropertyType.ReadOrder].Value = value;

    public List<IVisibleElement> GetAreas() => areas;

    public void SetAreas(List<IVisibleElement> value) => areas = value;

    /// <summary>
    /// Null when the TIN has no outline.
    /// </summary>
    public IVisibleColorItem GetDimension() => dimension;

    public void SetDimension(IVisibleColorItem value) => dimension = value;

    public Color GetAreaColor() => Color.FromArgb(255, 255, 0, 0);

    public Color GetDimensionColor() => Color.FromArgb(128, 255, 0, 0);

    public bool GetIsSelected() => isSelected;

    public void SetIsSelected(bool value) => isSelected = value;

    public override Type GetValueType() => typeof(ITerrainSource);

    public void Attach(RenderBase renderer) => renderer.ApplyStyle(this);

    protected override void Accept(ItemVisitor2 visitor) => visitor.Visit((ITerrainSource)this);
}
