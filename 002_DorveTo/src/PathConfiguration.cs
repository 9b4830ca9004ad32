/// <summary>
/// Names of the resources that the views load.
/// </summary>
internal static class PathConfiguration
{
    /// <summary>The watermark drawn over the profile chart's image in batch mode.</summary>
    public const string DorveToBatchModeWatermark = "DorveToBatchModeWatermark";
}
