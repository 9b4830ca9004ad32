namespace DorveTo.Core.Common.Domain.TerrainLens
{
    /// <summary>
    /// The colour ramps the elevation lens offers.
    /// </summary>
    internal enum ElevationLensColorPalette
    {
        Palette1,
        Palette2
    }
}
