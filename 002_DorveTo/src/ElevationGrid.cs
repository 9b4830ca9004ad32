/*
 * Holds a height matrix with two per-metre scale factors, an anchor rectangle and the X and Y axis
 * conventions of a coordinate system. All of these are set once in the constructor and never
 * reassigned. Two sets of accessors read the same fields. The Get methods are named after the
 * constructor parameters; Matrix, Bounds, NodataValue and the rest are named by use. GetHeights
 * and Matrix hand out the stored array itself, so writing into it changes what every reader sees.
 */
using DorveTo.Core.Common.Domain.CoordinateSystem;

internal sealed class ElevationGrid
{
    private readonly float[,] Heights;

    private readonly float HorizontalPixelsPerMeter;
    private readonly float VerticalPixelsPerMeter;

    private readonly Rectangle2 AnchorGeoPoint;

    private readonly CoordinateSystemAxisX CoordinateSystemAxisX;
    private readonly CoordinateSystemAxisY CoordinateSystemAxisY;

    public ElevationGrid(float[,] heights,
        float horizontalPixelsPerMeter, float verticalPixelsPerMeter, 
        Rectangle2 anchorGeoPoint, 
        CoordinateSystemAxisX coordinateSystemAxisX,
        CoordinateSystemAxisY coordinateSystemAxisY)
    {
        this.Heights = heights;

        this.AnchorGeoPoint = anchorGeoPoint;

        this.CoordinateSystemAxisX = coordinateSystemAxisX;
        this.CoordinateSystemAxisY = coordinateSystemAxisY;

        this.VerticalPixelsPerMeter = verticalPixelsPerMeter;
        this.HorizontalPixelsPerMeter = horizontalPixelsPerMeter;
    }

    /// <summary>
    /// Получение значений высот для отрисовки.
    /// </summary>
    public float[,] GetHeights() { return this.Heights; }

    public float GetHorizontalPixelsPerMeter()
    {
        return this.HorizontalPixelsPerMeter;
    }

    public float GetVerticalPixelsPerMeter()
    {
        return this.VerticalPixelsPerMeter;
    }

    public Rectangle2 GetAnchorGeoPoint()
    {
        return this.AnchorGeoPoint;
    }

    public CoordinateSystemAxisX GetCoordinateSystemAxisX()
    {
        return this.CoordinateSystemAxisX;
    }

    public CoordinateSystemAxisY GetCoordinateSystemAxisY()
    {
        return this.CoordinateSystemAxisY;
    }

    // The readers of a grid call its parts by what they hold: the constructor's second value is
    // the surface height that stands in for unassigned cells, the third the no-data value, the
    // fourth the extent.

    public float[,] Matrix() { return this.Heights; }

    public Rectangle2 Bounds() { return this.AnchorGeoPoint; }

    public Rectangle2 GetBounds() { return this.AnchorGeoPoint; }

    /// <summary>
    /// NodataValue, GetNoDataValue and NotAssignedValue all return the third constructor argument,
    /// so they can never differ.
    /// </summary>
    public float NodataValue() { return this.VerticalPixelsPerMeter; }

    public float GetNoDataValue() { return this.VerticalPixelsPerMeter; }

    public float NotAssignedValue() { return this.VerticalPixelsPerMeter; }

    /// <summary>
    /// Apart from GetHorizontalPixelsPerMeter, this is the only reader of the second constructor
    /// argument.
    /// </summary>
    public float NotAssignedSurface() { return this.HorizontalPixelsPerMeter; }
}
