using System;
using DorveTo.Core.Common.Toolkit.Observable;

namespace DorveTo.Core.WPF.ViewModel.Ribbon
{
    /// <summary>
    /// Tells a collapsible ribbon tab when the set of visible tabs is about to change and when it
    /// may have changed, so the tab can keep its selection across the change.
    /// </summary>
    internal interface ICollapsibleTabChangeViewModelObservables
    {
        IObservable<ObservableBoolean> CollapsibleTabMightGoingToBeChangedObservable { get; }

        IObservable<ObservableBoolean> CollapsibleTabMightHaveChangedObservable { get; }
    }
}
