/*
 * Describes a polygon drawing annotation with vertices, line thickness, line colour and a flag for
 * showing the name annotation. When the flag is missing from JSON, Json.NET populates it with
 * false. Visitors reach this type through Accept, which calls the matching VisitAsync overload.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;

/// <summary>
/// Marked serializable for runtime serialization; the JSON settings apply only through the
/// attribute on ShowNameAnnotation.
/// </summary>
[Serializable]
internal sealed class PolygonAnnotation : Annotation2
{
	/**************************************************************************************************************/
	public VertexHolder Polygon { get; set; }

	//-----------------------------------------------------------------------------------------------
	public LineThickness Width { get; set; }

	//-----------------------------------------------------------------------------------------------
	public Color LineColor { get; set; }

	//-----------------------------------------------------------------------------------------------
	[DefaultValue(false), JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
	public bool ShowNameAnnotation { get; set; }

	/**************************************************************************************************************/
	protected override Task Accept(ItemVisitorBase visitor)
	{
		// Double dispatch: the overload chosen is the visitor's VisitAsync for PolygonAnnotation,
		// and its task is returned without awaiting.
		return visitor.VisitAsync(this);
	}
}
