/*
 * Keeps the settings for making a boundary hull around the visible or the selected items, and
 * sends the request to a timed hull service. The hull command runs OnSelectionChanged, which
 * checks the chosen method. For the concave method it turns the integer threshold into an angle
 * between 50 and 130 degrees and asks for a concave hull; for any other method it asks for a
 * convex hull. Private handlers update the flags that say whether visible or selected items allow
 * hulling, and whether to hull everything. AllowsHulling and the button header read those flags.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using PostSharp.Patterns.Contracts;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.Hull;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using DorveTo.Core.Resources.L10N.GUI;
using PostSharp.Patterns.Threading;

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    [NotifyPropertyChanged]
    internal partial class BoundaryViewModel : InputModeViewModelBase
    {
        /// <summary>
        /// Bounds of the concavity angle, in degrees. A threshold of 1 maps to the maximum and a
        /// threshold of 11 maps to the minimum.
        /// </summary>
        private const double MinAllowedAngle = 50;
        private const double MaxAllowedAngle = 130;

        private readonly ITimedOperation _hullService;

        private IEnumerable<EnumValueDescription<HullCreationMethod>> _hullCreationMethods;

        /// <summary>
        /// The default threshold of 4 maps to an angle of 106 degrees.
        /// </summary>
        private int _concaveThreshold = 4;

        private HullCreationMethod _selectedHullCreationMethod = HullCreationMethod.Concave;

        private bool _visibleItemsAllowHulling = true;

        private bool _selectedItemsAllowHulling = true;

        private bool _hullAll;

        private IEnumerable<string> _hullButtonHeaders;

        /// <summary>The hull is worked out by the hull service.</summary>
        public BoundaryViewModel(IViewModelObservables viewModelObservables, IViewModelInputModeKeeper viewModelInputModeKeeper, ITimedOperation hullService)
            : base(viewModelObservables, viewModelInputModeKeeper, true)
        {
            // Both hull requests are awaited on this service, so it does the work and the view
            // model only picks the call and its angle.
            _hullService = hullService;
            // Filled once at construction with descriptions in the application culture, so a later
            // culture change does not relabel the list.
            HullCreationMethods = EnumL10NDescriptionFacade.GetAllValuesAndL10NDescriptions<HullCreationMethod>(CultureHelper.GetApplicationCulture());
            // Holds the hull-all header first and the selection header second, the same two
            // strings that HullButtonHeaderForDisplay chooses between.
            _hullButtonHeaders = new[] { DorveTo.Core.Resources.L10N.GUI.RibbonStrings.HullAll_ButtonHeader, DorveTo.Core.Resources.L10N.GUI.RibbonStrings.HullSelection_ButtonHeader };
        }

        public int ConcaveThreshold
        {
            get => _concaveThreshold;
            set => _concaveThreshold = value;
        }

        public HullCreationMethod SelectedHullCreationMethod
        {
            get => _selectedHullCreationMethod;
            set => _selectedHullCreationMethod = value;
        }

        public bool VisibleItemsAllowHulling
        {
            get => _visibleItemsAllowHulling;
            private set => _visibleItemsAllowHulling = value;
        }

        public bool SelectedItemsAllowHulling
        {
            get => _selectedItemsAllowHulling;
            private set => _selectedItemsAllowHulling = value;
        }

        /// <summary>True to hull all visible items, false to hull the selection.</summary>
        public bool HullAll
        {
            get => _hullAll;
            set => _hullAll = value;
        }

        /// <summary>Makes the hull of the items that HullAll names, by the selected method.</summary>
        public ICommand CreateHullCommand => new RelayCommand(OnSelectionChanged);

        /// <summary>
        /// Possible creation Methods
        /// </summary>
        [SafeForDependencyAnalysis]
        public IEnumerable<EnumValueDescription<HullCreationMethod>> HullCreationMethods
        {
            get => _hullCreationMethods;
            private set => _hullCreationMethods = value;
        }

        public string ConcaveThresholdFormat => StringResolver.ResolveString(-1973328239);
        /// <summary>
        /// returns true if the visible items allow hulling when 'hull all' is selected, or if the selected items allow hulling otherwise.
        /// </summary>
        public bool AllowsHulling => (HullAll && VisibleItemsAllowHulling) || (!HullAll && SelectedItemsAllowHulling);

        /// <summary>
        /// The hull button header for display
        /// </summary>
        [SafeForDependencyAnalysis]
        public string HullButtonHeaderForDisplay => HullAll ? DorveTo.Core.Resources.L10N.GUI.RibbonStrings.HullAll_ButtonHeader : DorveTo.Core.Resources.L10N.GUI.RibbonStrings.HullSelection_ButtonHeader;
        public IEnumerable<string> HullButtonHeadersForDisplay => _hullButtonHeaders;

        /// <summary>
        /// Maps the threshold linearly and in reverse onto the angle range, so a higher threshold
        /// gives a smaller angle.
        /// </summary>
        private static double GetAngleInDegreesForThresholdValue(int thresholdValue)
        {
            // Example: threshold 4 gives a ratio of 1 - 0.3 = 0.7, which adds 80 * 0.7 = 56 to 50
            // for an angle of 106. Nothing clamps the input, so 0 gives 138 and 12 gives 42.
            var ratio = 1.0 - ((thresholdValue - 1) / 10.0);
            var amountAddedForCurrentThresholdValue = (MaxAllowedAngle - MinAllowedAngle) * ratio;
            return MinAllowedAngle + amountAddedForCurrentThresholdValue;
        }

        /// <summary>
        /// Each private setter stores the flag, so AllowsHulling reflects the latest value on its
        /// next read.
        /// </summary>
        private void OnVisibleItemAllowHullingChanged(bool allowed) => VisibleItemsAllowHulling = allowed;
        private void OnSelectedItemAllowHullingChanged(bool allowed) => SelectedItemsAllowHulling = allowed;
        /// <summary>
        /// Inverted: when the selection flag is true, HullAll becomes false, so the selection is
        /// hulled rather than all visible items.
        /// </summary>
        private void OnIsSelectionChanged(bool value) => HullAll = !value;

        private async void OnSelectionChanged() {
            // Only the concave method uses the concavity angle. Other methods call CreateConvexHull without
            // one, so changing the threshold has no effect on them.
            if (SelectedHullCreationMethod == HullCreationMethod.Concave)
            {
                // The threshold is read when the command runs, so the value the user has set at
                // that moment decides the angle.
                var angleInDegrees = GetAngleInDegreesForThresholdValue(ConcaveThreshold);
                await _hullService.CreateConcaveHull(angleInDegrees);
            }
            else await _hullService.CreateConvexHull();
        }
    }
}
