/*
 * Serializable holder for a ConnectedDropboxConnectionsPair and a DropboxErrorHolder; each getter
 * returns what its setter last stored, or null if nothing was stored.
 */
using DorveTo.Core.Common.Domain.Storage;

[System.Serializable]
internal sealed class AvailableAndConnectedDropboxConnections
{
  private ConnectedDropboxConnectionsPair connectionPair;
  private DropboxErrorHolder dropboxSession;

  public ConnectedDropboxConnectionsPair GetConnectionsPair()
  {
    return this.connectionPair;
  }

  public void SetConnectionsPair(ConnectedDropboxConnectionsPair pair)
  {
    this.connectionPair = pair;
  }

  public DropboxErrorHolder GetDropboxSession()
  {
    return this.dropboxSession;
  }

  public void SetDropboxSession(DropboxErrorHolder session)
  {
    this.dropboxSession = session;
  }
}
