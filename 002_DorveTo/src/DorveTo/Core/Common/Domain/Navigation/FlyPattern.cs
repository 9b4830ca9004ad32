namespace DorveTo.Core.Common.Domain.Navigation
{
    /// <summary>
    /// The paths that a fly-through can follow around the focus point.
    /// </summary>
    public enum FlyPattern
    {
        Line,
        Arc,
        Circle,
        Oval,
    }
}
