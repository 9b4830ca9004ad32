using System;

/// <summary>
/// Tells the changes of a result stream.
/// </summary>
internal interface IChangeFeed
{
    IObservable<ObserverState> ChangesStream();
}
