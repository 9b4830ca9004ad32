/*
 * Asynchronous start, stop, pause and seek-to-position control, each returning a Task.
 */
using System.Threading.Tasks;

internal interface IAsyncControl
{
    Task StartAsync();
    Task StopAsync();
    Task PauseAsync();
    Task SeekAsync(int position);
}
