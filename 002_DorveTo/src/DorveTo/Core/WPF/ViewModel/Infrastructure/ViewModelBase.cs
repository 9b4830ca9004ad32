/*
 * Base for WPF view models that mirrors application-wide state (display units, app mode, busy
 * flag, view-only project, GUI profile) into local properties by subscribing to streams from the
 * injected IViewModelObservables. The constructor applies culture and either subscribes at once or
 * leaves that to a later InitializeViewModelBase call from the derived class. Subscriptions write
 * the private-set properties, and computed properties such as IsEnabled combine them for binding.
 * Derived classes react through the virtual hooks for unit changes and for the start and close of
 * a licensed project run.
 */
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.GuiProfile;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.Common.Domain.ApplicationMode;

namespace DorveTo.Core.WPF.ViewModel.Infrastructure
{
    [NotifyPropertyChanged]
    abstract partial class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The display units; null until the first unit set arrives.</summary>
        public UnitSet? DisplayedMeasurementSystem { get; private set; }

        public bool IsAppBusy { get; private set; }

        public bool IsInViewOnlyProject { get; private set; }

        public GuiProfile ActiveGuiProfile { get; private set; }

        /// <summary>A project is open and has a canvas.</summary>
        public bool IsInNormalProjectRun { get; private set; }

        /// <summary>A project is open, with or without a canvas.</summary>
        public bool IsInProjectRun { get; private set; }

        public bool IsInProjectRunWithoutCanvas { get; private set; }

        public bool IsAppLicensed { get; private set; }

        private UnitSet _previousMeasurementSystem;
        /// <summary>
        /// Metric seed for the unit stream, so a view model has units as soon as it initializes,
        /// before any real unit set arrives.
        /// </summary>
        protected static readonly UnitSet DefaultMeasurementSystem =
                MeasurementSystemFacade.GetDefaultUnitSet(MeasurementSystem.Metric);
        private readonly IViewModelObservables _viewModelObservables;

        /// <summary>
        /// When listensToObservablesAsFromConstruction is false, nothing is subscribed, and all
        /// state properties keep their defaults (false, null, default profile) until the derived
        /// class calls InitializeViewModelBase.
        /// </summary>
        protected ViewModelBase(
                IViewModelObservables viewModelObservables,
                bool listensToObservablesAsFromConstruction)
        {
            CultureHelper.ApplyCulture();
            _viewModelObservables = viewModelObservables;
            if (listensToObservablesAsFromConstruction) {
                InitializeViewModelBase();
            }
        }

        /// <summary>
        /// Each call adds another full set of subscriptions, so the handlers would then run once
        /// per call for every emission.
        /// </summary>
        protected void InitializeViewModelBase() {
            _previousMeasurementSystem = DefaultMeasurementSystem;
            // StartWith makes the handler run immediately with the metric default, so the hook
            // first sees (null, metric) before any value from the stream.
            _viewModelObservables.ActiveDisplayMeasurementSystemObservable
                    .StartWith(_previousMeasurementSystem)
                    .Subscribe(HandleDisplayMeasurementSystemChanged);
            _viewModelObservables.ActiveModeObservable.Subscribe
                    (SetViewModelPropertiesForAppMode);
            _viewModelObservables.IsAppBusyObservable.Subscribe(isAppBusy => {
                IsAppBusy = isAppBusy;
            });
            _viewModelObservables.IsInViewOnlyProjectObservable.Subscribe(viewOnly => {
                IsInViewOnlyProject = viewOnly;
            });
            // The signal value is ignored; only its arrival triggers the reset hook.
            _viewModelObservables.EnteredLicensedProjectRunObservable.Subscribe
                    (signal => ResetToDefaultForProject());
            _viewModelObservables.IsClosingLicensedProjectRunObservable.Subscribe
                    (signal => ResetToDefaultForIdleMode());
            // Sets the profile to the enum default before subscribing, so it is defined even if
            // the stream has not emitted yet.
            ActiveGuiProfile = default(GuiProfile);
            _viewModelObservables.ActiveGuiProfileObservable.Subscribe(guiProfile => {
                ActiveGuiProfile = guiProfile;
            });
        }

        public bool IsAppLicensedNonBusy {
            get {
                if (IsAppLicensed) {
                    return !IsAppBusy;
                }
                return false;
            }
        }

        /// <summary>
        /// Virtual so a derived view model can add conditions. Example: Normal mode, not busy, but
        /// view-only project gives false.
        /// </summary>
        public virtual bool IsEnabled {
            get {
                if (!IsInNormalProjectRun || IsAppBusy) {
                    return false;
                }
                return !IsInViewOnlyProject;
            }
        }

        public bool IsInProjectRunNonBusy {
            get {
                if (!IsInProjectRun) {
                    return false;
                }
                return !IsAppBusy;
            }
        }
        /// <summary>
        /// Profiles form a ladder Valley &lt; Ridge &lt; Mountain &lt; Peak, and a need is met by
        /// the same or a higher profile. Example: needed Mountain with actual Ridge gives false,
        /// and needed Valley is met by any profile. An unlisted needed value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected static bool DoesGuiProfileSupport
                (GuiProfile neededGuiProfile, GuiProfile actualGuiProfile)
        {
            switch (neededGuiProfile) {
                        case GuiProfile.Valley:
                            return true;
                        case GuiProfile.Ridge:
                            if (actualGuiProfile == GuiProfile.Ridge
                                    || actualGuiProfile == GuiProfile.Mountain
                                    || actualGuiProfile == GuiProfile.Peak) {
                                return true;
                            }
                            return actualGuiProfile == GuiProfile.Peak;
                        case GuiProfile.Mountain:
                            return actualGuiProfile == GuiProfile.Mountain
                                    || actualGuiProfile == GuiProfile.Peak;
                        case GuiProfile.Peak:
                            return actualGuiProfile == GuiProfile.Peak;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
        }
        /// <summary>Called with the old and the new display units each time they change.</summary>
        protected virtual void OnDisplayMeasurementSystemChanged(UnitSet? oldMeasurementSystem, UnitSet? newMeasurementSystem)
        {
        }

        /// <summary>Called when a licensed project run begins.</summary>
        protected virtual void ResetToDefaultForProject()
        {
        }

        /// <summary>Called when a licensed project run is closing.</summary>
        protected virtual void ResetToDefaultForIdleMode()
        {
        }

        /// <summary>
        /// Reads the old value before overwriting, so the hook receives the true previous units and
        /// the new ones.
        /// </summary>
        private void HandleDisplayMeasurementSystemChanged
                (UnitSet? newMeasurementSystem) {
            UnitSet? previousMeasurementSystem =
                    DisplayedMeasurementSystem;
            DisplayedMeasurementSystem = newMeasurementSystem;
            OnDisplayMeasurementSystemChanged(
                    previousMeasurementSystem, newMeasurementSystem);
        }
        /// <summary>
        /// Example: Unlicensed clears all four flags. Any other mode that is neither Normal nor
        /// NoCanvas leaves the project flags false but sets IsAppLicensed true.
        /// </summary>
        private void SetViewModelPropertiesForAppMode(ApplicationGuiMode appMode) {
            // NoCanvas counts as a project run but not a normal one. Every mode except Unlicensed
            // counts as licensed.
            IsInNormalProjectRun = appMode == ApplicationGuiMode.Normal;
            IsInProjectRun = appMode == ApplicationGuiMode.Normal
                    || appMode == ApplicationGuiMode.NoCanvas;
            IsInProjectRunWithoutCanvas = appMode == ApplicationGuiMode.NoCanvas;
            IsAppLicensed = appMode != ApplicationGuiMode.Unlicensed;
        }
    }

}
