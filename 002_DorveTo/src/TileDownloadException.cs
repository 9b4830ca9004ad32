using System;

/// <summary>
/// Raised by MapTileDownloader when a map tile can't be fetched (the service is not reachable);
/// the inner exception keeps the cause.
/// </summary>
internal sealed class TileDownloadException : Exception
{
    public TileDownloadException(Exception innerException) : base("Map tiles could not be downloaded.", innerException)
    {
    }
}
