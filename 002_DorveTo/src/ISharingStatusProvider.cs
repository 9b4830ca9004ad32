using System;

/// <summary>
/// Tells whether the open project is shared.
/// </summary>
internal interface ISharingStatusProvider
{
    IObservable<bool> SharingStatus { get; }
}
