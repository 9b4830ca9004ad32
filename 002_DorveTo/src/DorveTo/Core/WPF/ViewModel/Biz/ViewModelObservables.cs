/*
 * Collects, once at construction, the observable streams the view model layer needs from three
 * sources and exposes them unchanged as properties. Each stream is fetched a single time, so every
 * read of a property returns that same instance instead of calling the source again.
 */
using System;
using DorveTo.Core.Common.Domain.ApplicationMode;
using DorveTo.Core.Common.Domain.GuiProfile;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.WPF.ViewModel.Contract;

namespace DorveTo.Core.WPF.ViewModel.Biz
{
    class ViewModelObservables : IViewModelObservables
    {
        readonly IObservable<UnitSet?> _activeDisplayMeasurementSystemObservable;
        readonly IObservable<ApplicationGuiMode> _activeModeObservable;
        readonly IObservable<bool> _isAppBusyObservable, _isInViewOnlyProjectObservable;
        readonly IObservable<ObservableBoolean> _enteredLicensedProjectRunObservable, _isClosingLicensedProjectRunObservable;
        readonly IObservable<GuiProfile> _activeGuiProfileObservable;

        public ViewModelObservables(IGuiModeSource2 appModeObservables,
            IUnitSettings displayMeasurementSystemFeatureService,
            ISharingStatusProvider projectFeatureObservables)
        {
            // The stream carries a nullable UnitSet, so subscribers must handle null values.
            _activeDisplayMeasurementSystemObservable = displayMeasurementSystemFeatureService.ObserveUnitSet();
            _activeModeObservable = appModeObservables.GuiModeStream();
            // The busy stream is taken directly from IsGuiEnabledStream, and its values pass
            // through unchanged.
            _isAppBusyObservable = appModeObservables.IsGuiEnabledStream();
            // The entered and closing licensed-run streams map to FirstBooStream and
            // SecondBooStream in that order, so swapping these two lines swaps the two signals.
            _enteredLicensedProjectRunObservable = appModeObservables.FirstBooStream();
            _isClosingLicensedProjectRunObservable = appModeObservables.SecondBooStream();
            // SharingStatus is read as a property of the project source rather than called as a
            // method.
            _isInViewOnlyProjectObservable = projectFeatureObservables.SharingStatus;
            _activeGuiProfileObservable = appModeObservables.GuiProfileStream();
        }

        public IObservable<UnitSet?> ActiveDisplayMeasurementSystemObservable => _activeDisplayMeasurementSystemObservable;
        public IObservable<ApplicationGuiMode> ActiveModeObservable => _activeModeObservable;
        public IObservable<bool> IsAppBusyObservable => _isAppBusyObservable;
        public IObservable<bool> IsInViewOnlyProjectObservable => _isInViewOnlyProjectObservable;
        public IObservable<ObservableBoolean> EnteredLicensedProjectRunObservable => _enteredLicensedProjectRunObservable;
        public IObservable<ObservableBoolean> IsClosingLicensedProjectRunObservable => _isClosingLicensedProjectRunObservable;
        public IObservable<GuiProfile> ActiveGuiProfileObservable => _activeGuiProfileObservable;
    }
}
