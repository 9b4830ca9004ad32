/*
 * Converts between netDxf types and the toolkit's drawing types: colors by RGB, 3D vectors
 * component by component, and lineweights bucketed into LineThickness or PointSymbolSize. The
 * entity helpers take the layer's color or lineweight when the entity's own is set ByLayer.
 */
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;
using netDxf;
using netDxf.Entities;

internal static class ModelMappings
{
public static Color ToToolkitColor(this AciColor x)
{
return Color.FromRgb(x.R, x.G, x.B);
}

public static AciColor ToAciColor(this Color x)
{
return new AciColor(x.Red, x.Green, x.Blue);
}

public static Vector32 ToPoint3(this Vector3 x)
{
return new Vector32(x.X, x.Y, x.Z);
}

public static Vector3 ToVector3(this Vector32 x)
{
return new Vector3(x.X, x.Y, x.Z);
}

public static Point2D ToVector2Lite(this Vector2 x)
{
return new Point2D(x.X, x.Y);
}

public static Color? GetEntityColor(EntityObject e)
{
if (e.Color.IsByLayer)
return e.Layer.Color.ToToolkitColor();
else
return e.Color.ToToolkitColor();
}

public static LineThickness GetEntityLineThickness(EntityObject e)
{
if (e.Lineweight == Lineweight.ByLayer)
return (e.Layer.Lineweight).ToLineThickness();
else
return (e.Lineweight).ToLineThickness();
}

/// <summary>
/// The point symbol size comes from the entity's lineweight, not from a separate property.
/// </summary>
public static PointSymbolSize GetEntityPointSymbolSize(EntityObject e)
{
if (e.Lineweight == Lineweight.ByLayer)
return (e.Layer.Lineweight).ToPointSymbolSize();
else
return (e.Lineweight).ToPointSymbolSize();
}

/// <summary>
/// Values not listed keep W0. Each result lands back in its own bucket in ToLineThickness, so Fine,
/// Normal, Thick and ExtraThick round-trip.
/// </summary>
public static Lineweight ToLineweight(this LineThickness x)
{
var lineweight = Lineweight.W0;

switch (x)
{
case LineThickness.Fine:
lineweight = Lineweight.W13;
break;
case LineThickness.Normal:
lineweight = Lineweight.W25;
break;
case LineThickness.Thick:
lineweight = Lineweight.W50;
break;
case LineThickness.ExtraThick:
lineweight = Lineweight.W70;
break;
}
return lineweight;
}

public static PointSymbolSize ToPointSymbolSize(this Lineweight x)
{
if (x <= Lineweight.W13)
return PointSymbolSize.Small;

if (x <= Lineweight.W25)
return PointSymbolSize.Normal;

if (x <= Lineweight.W50)
return PointSymbolSize.Large;

return PointSymbolSize.VeryLarge;
}

/// <summary>
/// The thresholds match ToPointSymbolSize. For example, W35 is above W25 but within W50, so it maps
/// to Thick here and to Large for the symbol size.
/// </summary>
public static LineThickness ToLineThickness(this Lineweight x)
{
if (x <= Lineweight.W13)
return LineThickness.Fine;

if (x <= Lineweight.W25)
return LineThickness.Normal;

if (x <= Lineweight.W50)
return LineThickness.Thick;

return LineThickness.ExtraThick;
}
}
