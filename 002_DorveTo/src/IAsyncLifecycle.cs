/*
 * Defines three parameterless asynchronous operations, Start, Stop and Restart, each returning a
 * Task.
 */
using System.Threading.Tasks;

internal interface IAsyncLifecycle
{
    Task Start();
    Task Stop();
    Task Restart();
}
