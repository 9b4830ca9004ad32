using System;
using System.Threading.Tasks;

/// <summary>
/// The cut, copy and paste engine behind PageCache: cut is StartAsync, copy StopAsync, and
/// PauseAsync pastes into the layer it is given. PageCount is the number of entries held for
/// pasting.
/// </summary>
internal interface IPageCounter
{
    IObservable<int> PageCount();

    Task StartAsync();

    Task StopAsync();

    Task PauseAsync(int layerId);
}
