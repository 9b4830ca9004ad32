internal sealed class MeasurementRecord
{
    private readonly string label;
    private readonly int? count;
    private readonly double distance;
    private readonly double bearing;
    private readonly double slope;
    private readonly double height;

    public MeasurementRecord(
        string label,
        int? count,
        double distance,
        double bearing,
        double slope,
        double height)
    {
        this.label = label;
        this.count = count;
        this.distance = distance;
        this.bearing = bearing;
        this.slope = slope;
        this.height = height;
    }

    public string GetLabel()
    {
        return label;
    }

    public int? GetCount()
    {
        return count;
    }

    public double GetDistance()
    {
        return distance;
    }

    public double GetBearing()
    {
        return bearing;
    }

    public double GetSlope()
    {
        return slope;
    }

    public double GetHeight()
    {
        return height;
    }
}
