using System.Collections.Generic;

/// <summary>
/// A run of samples in order along a line: each point holds its position (X) and its value (Y).
/// </summary>
internal sealed class IndexedValueSource
{
    private readonly Point2[] samples;

    public IndexedValueSource(Point2[] samples)
    {
        this.samples = samples;
    }

    public IReadOnlyList<Point2> GetSamples()
    {
        return samples;
    }
}
