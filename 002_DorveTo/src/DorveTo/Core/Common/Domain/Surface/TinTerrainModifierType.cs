namespace DorveTo.Core.Common.Domain.Surface
{
    /// <summary>
    /// How a TIN terrain modifier changes the terrain under it: replace the heights, clip the
    /// terrain away, or crop the heights above the modifier.
    /// </summary>
    public enum TinTerrainModifierType
    {
        Replace,
        Clip,
        CropAbove
    }
}
