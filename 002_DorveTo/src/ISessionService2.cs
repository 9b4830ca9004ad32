/*
 * Marks a session active or inactive by Guid, and closes the session asynchronously.
 */
using System;
using System.Threading.Tasks;

internal interface ISessionService2
{
    Task SetSessionActive(Guid sessionId, bool active);
    Task CloseSession();
}
