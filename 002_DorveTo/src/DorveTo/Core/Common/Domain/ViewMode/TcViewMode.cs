namespace DorveTo.Core.Common.Domain.ViewMode
{
    /// <summary>
    /// The view a TerrainCreator project opens in.
    /// </summary>
    internal enum TcViewMode
    {
        PhotoMode
    }
}
