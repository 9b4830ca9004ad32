namespace DorveTo.Engine.Feature.Contract.Feature.Transform
{
    /// <summary>
    /// How selected lines are densified: at a regular sampling interval, through a low-pass filter
    /// at that interval, or at the terrain's break points.
    /// </summary>
    internal enum DensifyType
    {
        Regular,
        LowPass,
        BreakPoints
    }
}
