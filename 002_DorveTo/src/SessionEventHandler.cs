/// <summary>
/// Public handler that receives one TokenCacheNotificationArgs; ISessionEventSource registers these
/// as start and end handlers.
/// </summary>
public delegate void SessionEventHandler(
    Microsoft.Identity.Client.TokenCacheNotificationArgs sessionEvent);
