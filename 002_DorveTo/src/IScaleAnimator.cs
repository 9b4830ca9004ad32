/// <summary>
/// Offsets the terrain by a level: under each drawn boundary stroke, or over the whole document
/// extent.
/// </summary>
internal interface IScaleAnimator {
    System.Threading.Tasks.Task OffsetTerrainAsync(double offset);
    System.Threading.Tasks.Task CreateExtentModifierAsync(double offset);
}
