/*
 * Serializable annotation carrying a polyline and a measurement kind. Accept passes the instance
 * to the visitor's VisitAsync and returns that task.
 */
using System;
using System.Threading.Tasks;

[Serializable]
internal sealed class ProfileMeasurement : Annotation2
{
    private ItemList polyline;
    private MeasurementKind measurementType;

    public ItemList Polyline
    {
        get { return polyline; }
        set { polyline = value; }
    }

    public MeasurementKind MeasurementType
    {
        get { return measurementType; }
        set { measurementType = value; }
    }

    protected override Task Accept(ItemVisitorBase visitor)
    {
        return visitor.VisitAsync(this);
    }
}
