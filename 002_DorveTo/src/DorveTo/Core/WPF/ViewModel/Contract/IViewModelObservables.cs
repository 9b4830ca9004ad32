using System;
using DorveTo.Core.Common.Domain.ApplicationMode;
using DorveTo.Core.Common.Domain.GuiProfile;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Toolkit.Observable;

namespace DorveTo.Core.WPF.ViewModel.Contract
{
    /// <summary>
    /// The application state that every view model follows: display units, mode, busy and
    /// view-only flags, the licensed project run and the tier of the licence.
    /// </summary>
    internal interface IViewModelObservables
    {
        IObservable<UnitSet?> ActiveDisplayMeasurementSystemObservable { get; }

        IObservable<ApplicationGuiMode> ActiveModeObservable { get; }

        IObservable<bool> IsAppBusyObservable { get; }

        IObservable<bool> IsInViewOnlyProjectObservable { get; }

        IObservable<ObservableBoolean> EnteredLicensedProjectRunObservable { get; }

        IObservable<ObservableBoolean> IsClosingLicensedProjectRunObservable { get; }

        IObservable<GuiProfile> ActiveGuiProfileObservable { get; }
    }
}
