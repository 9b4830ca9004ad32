/*
 * An annotation that holds a polyline's vertices together with its line thickness, colour and a
 * flag for showing a name annotation. Every property passes straight through to its backing field
 * without validation. Visitors reach the annotation through Accept.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;

[Serializable]
internal sealed class PolylineStyle2 : Annotation2
{
	private VertexHolder polyline;

	private DorveTo.Core.Common.Domain.Drawing.LineThickness width;

	private DorveTo.Core.Common.Toolkit.Color.Color lineColor;

	private bool showNameAnnotation;

	public VertexHolder Polyline
	{
		get
		{
			return polyline;
		}
		set
		{
			polyline = value;
		}
	}

	public DorveTo.Core.Common.Domain.Drawing.LineThickness Width
	{
		get
		{
			return width;
		}
		set
		{
			width = value;
		}
	}

	public DorveTo.Core.Common.Toolkit.Color.Color LineColor
	{
		get
		{
			return lineColor;
		}
		set
		{
			lineColor = value;
		}
	}

	/// <summary>
	/// When the JSON has no such property, Newtonsoft's Populate handling assigns the DefaultValue
	/// of false during deserialization.
	/// </summary>
	[DefaultValue(false)]
	[JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
	public bool ShowNameAnnotation
	{
		get
		{
			return showNameAnnotation;
		}
		set
		{
			showNameAnnotation = value;
		}
	}

	/// <summary>
	/// Double dispatch: passing this with its concrete static type selects the visitor's VisitAsync
	/// overload for this type. The visitor's task is returned without being awaited.
	/// </summary>
	protected override System.Threading.Tasks.Task Accept(ItemVisitorBase visitor)
	{
		return visitor.VisitAsync(this);
	}
}
