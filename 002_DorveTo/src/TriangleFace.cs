/// <summary>
/// One face of the mesh being refined by <see cref="ContourFinder"/>: its vertex indices, the
/// triangle they span, and, once sampled, the largest deviations above and below it together with
/// the step they were sampled at. A face never changes its corners, so its samples stay valid.
/// </summary>
internal sealed class TriangleFace
{
    private readonly LineRecord indices;
    private readonly Projection projection;
    private Vector32? maxPoint;
    private double? maxDeviation;
    private Vector32? minPoint;
    private double? minDeviation;
    private double? samplingStep;

    public TriangleFace(string key, LineRecord indices, Projection projection)
    {
        Key = key;
        this.indices = indices;
        this.projection = projection;
    }

    public string Key { get; }

    public LineRecord GetIndices() => indices;

    public Projection GetProjection() => projection;

    public Vector32? GetMaxPoint() => maxPoint;

    public double? GetMaxDeviation() => maxDeviation;

    public Vector32? GetMinPoint() => minPoint;

    public double? GetMinDeviation() => minDeviation;

    public double? GetSamplingStep() => samplingStep;

    public void SetSamples(Vector32 maxPoint, double maxDeviation, Vector32 minPoint, double minDeviation, double samplingStep)
    {
        this.maxPoint = maxPoint;
        this.maxDeviation = maxDeviation;
        this.minPoint = minPoint;
        this.minDeviation = minDeviation;
        this.samplingStep = samplingStep;
    }
}
