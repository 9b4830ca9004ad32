/// <summary>
/// Bundles a two-dimensional color array with its bounding rectangle and the X and Y axis
/// descriptions. The constructor stores the four values, and each getter returns one of them
/// unchanged.
/// </summary>
internal sealed class SurveyGrid2
{
    //fields
    private readonly DorveTo.Core.Common.Toolkit.Color.Color[,] colors;
    //the x,y array of colors

    private readonly Rectangle2 bounds;
    //the bounds of the data

    private readonly DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisX axisX;
    //the xDescription
    private readonly DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisY axisY;
    //the yDescription

    public SurveyGrid2(DorveTo.Core.Common.Toolkit.Color.Color[,] popcolors, Rectangle2 popdimensionLatLonArea, DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisX popxDescription, DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisY popyDescription)
    {
        // The array reference is stored as given, so GetColors returns the caller's own array and
        // changes made through either side are visible to the other.
        this.colors = popcolors;
        this.bounds = popdimensionLatLonArea;
        this.axisX = popxDescription;
        this.axisY = popyDescription;
    }

    public DorveTo.Core.Common.Toolkit.Color.Color[,] GetColors() => colors;
    public Rectangle2 GetBounds() => bounds;
    public DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisX GetAxisX() => axisX;
    public DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisY GetAxisY() => axisY;
}
