using System;

/// <summary>
/// Whether the profile view is shown: the profile tools open it when they pick a profile line.
/// </summary>
internal interface IToggleState
{
    bool IsToggled();

    void SetToggled(bool toggled);

    IObservable<bool> ToggleStream();
}
