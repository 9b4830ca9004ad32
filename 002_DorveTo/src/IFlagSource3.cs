using System;

/// <summary>
/// Tells when the view is shown and when it is hidden.
/// </summary>
internal interface IFlagSource3
{
    IObservable<bool> OnShown();

    IObservable<bool> OnHidden();
}
