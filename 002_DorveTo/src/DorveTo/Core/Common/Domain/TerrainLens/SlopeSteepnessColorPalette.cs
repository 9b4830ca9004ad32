namespace DorveTo.Core.Common.Domain.TerrainLens
{
    /// <summary>
    /// Whether the slope lens colours steepness in steps or as a continuous ramp.
    /// </summary>
    internal enum SlopeSteepnessColorPalette
    {
        Discrete,
        Continuous
    }
}
