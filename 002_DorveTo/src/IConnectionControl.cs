/*
 * Asynchronous connect, disconnect, reconnect and reset operations, each awaited through a Task.
 */
using System.Threading.Tasks;

internal interface IConnectionControl
{
    Task ConnectAsync();
    Task DisconnectAsync();
    Task ReconnectAsync();
    Task ResetAsync();
}
