namespace DorveTo.Core.Common.Domain.Navigation
{
    /// <summary>
    /// The path the camera flies about the focus point.
    /// </summary>
    public enum FlyPattern
    {
        Arc,
        Circle,
        Line,
        Oval
    }
}
