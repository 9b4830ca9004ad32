/*
 * Maps a PointSymbolShape to the ColorValue of the same name; every shape except CrossRotated,
 * unlisted enum values included, yields Crosshair without throwing.
 */
using DorveTo.Core.Common.Domain.Drawing;

internal static class PointSymbolConverter
{
    public static ColorValue ConvertShape(PointSymbolShape shape)
    {
        ColorValue result;
        switch (shape)
        {
            case PointSymbolShape.Crosshair:
                result = ColorValue.Crosshair;
                break;
            case PointSymbolShape.CrossRotated:
                result = ColorValue.CrossRotated;
                break;
            default:
                result = ColorValue.Crosshair;
                break;
        }
        return result;
    }
}
