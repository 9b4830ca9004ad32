/// <summary>
/// Holds three float sample arrays, a scale and a base height, all fixed at construction and each
/// exposed through a getter. The arrays are kept and handed out by reference, so changes through
/// any holder are seen by all. The constructor takes scale before height.
/// </summary>
internal sealed class TerrainSamples : ElevationResult
{
    private readonly float[] xSamples;
    private readonly float[] ySamples;
    private readonly float[] zSamples;
    private readonly float baseHeight;
    private readonly float heightScale;

    public TerrainSamples(
        float[] xValues,
        float[] yValues,
        float[] zValues,
        float scale,
        float height
    )
    {
        xSamples =
            xValues;

        ySamples =
            yValues;

        zSamples =
            zValues;

        baseHeight =
            height;
        heightScale =
            scale;
    }

    public float[] GetXSamples()
    {
        return xSamples;
    }

    public float[] GetYSamples()
    {
        return ySamples;
    }

    public float[] GetZSamples()
    {
        return zSamples;
    }

    public float GetBaseHeight()
    {
        return baseHeight;
    }

    public float GetHeightScale()
    {
        return heightScale;
    }
}
