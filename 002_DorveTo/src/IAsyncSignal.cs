/*
 * One asynchronous signal operation that callers await through its returned Task.
 */
using System.Threading.Tasks;

internal interface IAsyncSignal
{
    Task SignalAsync();
}
