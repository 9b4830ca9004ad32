using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Domain.ApplicationMode;
using DorveTo.Core.Common.Domain.GuiProfile;
using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Toolkit.Observable;
using DorveTo.Core.WPF.ViewModel.Contract;

namespace DorveTo.Tests.Views
{
    /// <summary>The application state that the view models follow, set by hand.</summary>
    internal sealed class AppState : IViewModelObservables
    {
        public readonly BehaviorSubject<UnitSet?> Units = new BehaviorSubject<UnitSet?>(MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.Metric));
        public readonly BehaviorSubject<ApplicationGuiMode> Mode = new BehaviorSubject<ApplicationGuiMode>(ApplicationGuiMode.Normal);
        public readonly BehaviorSubject<bool> Busy = new BehaviorSubject<bool>(false);
        public readonly BehaviorSubject<bool> ViewOnly = new BehaviorSubject<bool>(false);
        public readonly Subject<ObservableBoolean> Entered = new Subject<ObservableBoolean>();
        public readonly Subject<ObservableBoolean> Closing = new Subject<ObservableBoolean>();
        public readonly BehaviorSubject<GuiProfile> Profile = new BehaviorSubject<GuiProfile>(GuiProfile.Peak);

        static AppState()
        {
            // The view models apply the application culture when they are made.
            CultureHelper.SetContext(new InvariantCultures());
        }

        public IObservable<UnitSet?> ActiveDisplayMeasurementSystemObservable => Units;
        public IObservable<ApplicationGuiMode> ActiveModeObservable => Mode;
        public IObservable<bool> IsAppBusyObservable => Busy;
        public IObservable<bool> IsInViewOnlyProjectObservable => ViewOnly;
        public IObservable<ObservableBoolean> EnteredLicensedProjectRunObservable => Entered;
        public IObservable<ObservableBoolean> IsClosingLicensedProjectRunObservable => Closing;
        public IObservable<GuiProfile> ActiveGuiProfileObservable => Profile;

        private sealed class InvariantCultures : ICultureProvider
        {
            public CultureInfo OperatingSystemUICulture => CultureInfo.InvariantCulture;
            public CultureInfo OperatingSystemCulture => CultureInfo.InvariantCulture;
            public CultureInfo ApplicationUICulture => CultureInfo.InvariantCulture;
            public CultureInfo ApplicationCulture => CultureInfo.InvariantCulture;
            public CultureInfo NumberFormatUiCulture => CultureInfo.InvariantCulture;
            public IReadOnlyList<CultureInfo> AvailableAppCultures => new[] { CultureInfo.InvariantCulture };
        }
    }

    /// <summary>The shared input mode, kept as set.</summary>
    internal sealed class InputModeKeeper : IViewModelInputModeKeeper
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public InputMode ActiveInputMode { get; set; }
    }
}
