/*
 * Turns one IpcMessage into an IpcResult through a single synchronous HandleMessage call.
 */
using DorveTo.Core.Common.Toolkit.Ipc;

internal interface IIpcHandler
{
    IpcResult HandleMessage(IpcMessage message);
}
