namespace DorveTo.Core.Common.Domain.ViewMode
{
    /// <summary>
    /// How a stored TCPX project is viewed.
    /// </summary>
    internal enum TcViewMode
    {
        PhotoMode
    }
}
