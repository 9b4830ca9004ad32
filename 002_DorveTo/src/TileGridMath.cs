/*
 * Maps linearly between coordinates inside a boundary and positions on a grid of scale points,
 * where 0 and scale - 1 fall on the minimum and maximum edges.
 */
using System;

static class TileGridMath
{
    public static double LongitudeToColumn(Rectangle2 boundary, int scale, double dist)
    {
        // E.g. min X 0, width 10, scale 5: dist 5 is half the width, times 4 gives column 2, and
        // ColumnToLongitude(2) returns 5 again. Abs turns points left of the boundary into
        // positive columns.
        var tileWidth = Math.Abs((dist - boundary.GetMinX()) / boundary.GetWidth());
        return (scale - 1) * tileWidth;
    }

    public static double LatitudeToRow(Rectangle2 boundary, int scale, double dist)
    {
        var tileHeight = Math.Abs((dist - boundary.GetMinY()) / boundary.GetHeight());
        return (scale - 1) * tileHeight;
    }

    public static double ColumnToLongitude(Rectangle2 boundary, int scale, double dist)
    {
        double dd = (dist * boundary.GetWidth()) / (scale - 1);
        return boundary.GetMinX() + dd;
    }

    public static double RowToLatitude(Rectangle2 boundary, int scale, double dist)
    {
        var dd = (dist * boundary.GetHeight()) / (scale - 1);
        return boundary.GetMinY() + dd;
    }
}
