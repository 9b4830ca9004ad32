using System;

/// <summary>
/// A terrain profile from a start to an end point: evenly spaced samples of the surface and the
/// slope at each of them (height change per plan distance), smoothed by a moving average of the
/// given width in samples.
/// </summary>
internal sealed class SmoothedProfile
{
    private readonly Vector32[] points;
    private readonly double[] slopes;

    public SmoothedProfile(Vector32 start, Vector32 end, int sampleCount, Func<double, double, Vector32> sampler, double smoothing)
    {
        if (sampleCount < 2)
        {
            throw new ArgumentOutOfRangeException(nameof(sampleCount));
        }
        points = new Vector32[sampleCount];
        for (int i = 0; i < sampleCount; i++)
        {
            double t = (double)i / (sampleCount - 1);
            points[i] = sampler(start.X + t * (end.X - start.X), start.Y + t * (end.Y - start.Y));
        }
        double step = Math.Sqrt((end.X - start.X) * (end.X - start.X) + (end.Y - start.Y) * (end.Y - start.Y)) / (sampleCount - 1);
        double[] raw = new double[sampleCount];
        for (int i = 0; i < sampleCount; i++)
        {
            // Central differences inside, one-sided ones at the two ends.
            int before = Math.Max(0, i - 1);
            int after = Math.Min(sampleCount - 1, i + 1);
            raw[i] = step > 0d ? (points[after].Z - points[before].Z) / ((after - before) * step) : 0d;
        }
        int half = Math.Max(0, (int)Math.Round(smoothing) / 2);
        slopes = new double[sampleCount];
        for (int i = 0; i < sampleCount; i++)
        {
            int from = Math.Max(0, i - half);
            int to = Math.Min(sampleCount - 1, i + half);
            double sum = 0d;
            for (int j = from; j <= to; j++)
            {
                sum += raw[j];
            }
            slopes[i] = sum / (to - from + 1);
        }
    }

    public Vector32[] Points() => points;

    public double[] Slopes() => slopes;

    public Vector32 StartPoint() => points[0];

    public Vector32 EndPoint() => points[points.Length - 1];

    /// <summary>
    /// The slopes of a window of the given size centred on a sample; the window must lie inside
    /// the profile.
    /// </summary>
    public double[] GetSlopeWindow(int center, int size)
    {
        double[] window = new double[size];
        Array.Copy(slopes, center - size / 2, window, 0, size);
        return window;
    }
}
