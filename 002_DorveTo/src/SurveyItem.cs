using System;
using DorveTo.Core.Common.Domain.Property;
using Color = DorveTo.Core.Common.Toolkit.Color.Color;

/// <summary>
/// Polygon survey item whose geometry, read order and offset live in its property table; selection,
/// source and style are plain fields.
/// </summary>
internal sealed class SurveyItem : VisibilityItem, IDocumentModel2, IAttachable2, IDocumentPart, IVisibleItem, IPropertyProvider
{
    public SurveyItem(params ItemProperty[] properties) : base(properties)
    {
    }

	private bool isSelected;
	private IVisibleColorItem source;
	private IVisibleElement style;

	public ReadOnlyPointList GetGeometry()
	{
		// Throws when the property is missing or holds another type; the casts below behave the
		// same.
		return (ReadOnlyPointList)GetProperties()[PropertyType.Polygon2D].Value;
	}

	public int GetReadOrder()
	{
		return (int)GetProperties()[PropertyType.ReadOrder].Value;
	}

	public void SetReadOrder(int readOrder)
	{
		GetProperties()[PropertyType.ReadOrder].Value = readOrder;
	}

	public double GetTolerance()
	{
		// Reads the Offset property, the same value SetOffset writes.
		return (double)GetProperties()[PropertyType.Offset].Value;
	}

	public void SetOffset(double offset)
	{
		GetProperties()[PropertyType.Offset].Value = offset;
	}

	public bool GetIsSelected()
	{
		return isSelected;
	}

	public void SetIsSelected(bool value)
	{
		isSelected = value;
	}

	public IVisibleColorItem GetSource()
	{
		return source;
	}

	public void SetSource(IVisibleColorItem value)
	{
		source = value;
	}

	public IVisibleElement GetStyle()
	{
		return style;
	}

	public void SetStyle(IVisibleElement value)
	{
		style = value;
	}

	/// <summary>
	/// Opaque red; the transparent variant below uses alpha 128 of 255.
	/// </summary>
	public Color RedColor()
	{
		return Color.FromArgb(255, 255, 0, 0);
	}

	public Color TransparentRedColor()
	{
		return Color.FromArgb(128, 255, 0, 0);
	}

	public override Type GetValueType()
	{
		return typeof(IDocumentModel2);
	}

	void IAttachable2.Attach(RenderBase renderer)
	{
		renderer.ApplyLayout(this);
	}

	protected override void Accept(ItemVisitor2 visitor)
	{
		visitor.Visit(this);
	}
}
