using System;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
/// Signals of the project's run: the first when it goes live, the second when it stops, the third
/// and fourth when its units are reset.
/// </summary>
internal interface IUnitObservables
{
    IObservable<ObservableBoolean> FirstUnitStream();

    IObservable<ObservableBoolean> SecondUnitStream();

    IObservable<ObservableBoolean> ThirdUnitStream();

    IObservable<ObservableBoolean> FourthUnitStream();
}
