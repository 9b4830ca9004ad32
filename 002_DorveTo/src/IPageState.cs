using System;

/// <summary>
/// Tells whether there are pages to show.
/// </summary>
internal interface IPageState
{
    IObservable<bool> HasPages();
}
