/*
 * Holds the annotation styling state: the selected annotations' text colour, text size and spot
 * height spacing, plus six show/hide toggles with their enabled flags, and sends user edits to the
 * IAnnotationStyler. Values travel both ways through the same properties. A public setter stores
 * the value and calls a private Set* method, which calls the service only while
 * _mustPropagateChangesToService is true. The *Changed handlers write incoming state inside a
 * NoPropertyChangedPropagationScope activated on that flag. The Active* properties keep the last
 * concrete value and are used when an incoming value is null. Construction starts an asynchronous
 * load of saved settings, and base initialisation runs only after that load.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using JetBrains.Annotations;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Engine.Feature.Contract.Feature.Annotation;
using DorveTo.Core.WPF.Common.Color;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using DorveTo.Vs.WPF.ViewModel.Annotation;

namespace DorveTo.Core.WPF.ViewModel.ViewModel.Annotation
{
    [NotifyPropertyChanged]
    internal partial class AnnotationViewModel : ViewModelBase
    {
        /// <summary>
        /// The length unit abbreviation fills {0}, so an abbreviation X gives "0 X".
        /// </summary>
        private const string SpotHeightSpacingDisplayFormatTemplate = "0 {0}";

        private readonly IAnnotationStyler _annotationService;
        /// <summary>
        /// Every Set* method reads this flag through its implicit bool conversion and calls the
        /// service only when it is true. The initialisation, OnDisplayMeasurementSystemChanged and
        /// each inbound handler activate a NoPropertyChangedPropagationScope on this flag around
        /// their writes.
        /// </summary>
        private readonly PropagationFlag _mustPropagateChangesToService = true;

        public string Area2DHeader { get; set; }

        /// <summary>
        /// Filled once in the constructor and never reassigned.
        /// </summary>
        [SafeForDependencyAnalysis] public Color[] PresetDrawColors { get; }

        /// <summary>
        /// Built at initialisation from the default measurement system, and rebuilt on each display
        /// measurement system change.
        /// </summary>
        public string SpotHeightSpacingDisplayFormat { get; set; }

        /// <summary>
        /// The saved annotation style is loaded first; the view model follows the application
        /// state once it is shown.
        /// </summary>
        public AnnotationViewModel(Contract.IViewModelObservables viewModelObservables, IAnnotationStyler annotationService)
            : base(viewModelObservables, false)
        {
            _annotationService = annotationService;
            // Converts each preset drawing colour to a WPF media colour once, keeping the order of
            // DrawColors.PresetColors.
            PresetDrawColors = DrawColors.PresetColors.Select(color => color.ToMediaColor()).ToArray();
            // InitializeViewModel is async void, so the constructor can return at its first await.
            // The style properties then keep their defaults until BuildStylingSettingsAsync
            // completes.
            InitializeViewModel();
        }

        /// <summary>
        /// Last concrete colour that was loaded or applied. SelectedTextColorChangedHandler falls
        /// back to it when the incoming colour is null.
        /// </summary>
        public Color ActiveTextColor { get; private set; }

        /// <summary>
        /// Last concrete size, used the same way by SelectedTextSizeChangedHandler.
        /// </summary>
        public TextSize ActiveTextSize { get; private set; }

        /// <summary>
        /// Last concrete spacing. It is converted to the new unit when the display measurement
        /// system changes.
        /// </summary>
        public double ActiveSelectionSpotHeightSpacing { get; private set; }

        /// <summary>
        /// Smallest allowed spacing for the current length unit, computed by
        /// GetSpotHeightSpacingMinimum.
        /// </summary>
        public double SpotHeightSpacingMinimum { get; private set; }

        /// <summary>
        /// A null in these backing fields is stored and returned, but the Set* methods never send
        /// it to the service.
        /// </summary>
        private Color? _selectionTextColor;
        private TextSize? _selectionTextSize;
        private double? _selectionSpotHeightSpacing;

        /// <summary>The text colour of the selected annotations; a colour picked here becomes the preferred one.</summary>
        public Color? SelectionTextColor
        {
            get => _selectionTextColor;
            // The field is written before the forwarding call, so the getter returns the new value
            // even when the flag stops the service call.
            set { _selectionTextColor = value; SetSelectedTextColor(value); }
        }

        public TextSize? SelectionTextSize
        {
            get => _selectionTextSize;
            set { _selectionTextSize = value; SetSelectedTextSize(value); }
        }

        public double? SelectionSpotHeightSpacing
        {
            get => _selectionSpotHeightSpacing;
            // Written both by the user and by OnDisplayMeasurementSystemChanged; the latter writes
            // inside a propagation scope.
            set { _selectionSpotHeightSpacing = value; SetSelectedSpotHeightSpacing(value); }
        }

        public bool ContextualAnnotateRibbonGroupIsVisible { get; private set; }

        public bool IsAnnotationStylingEnabled { get; private set; }

        private bool _isNameAnnotationChecked;

        public bool IsNameAnnotationChecked
        {
            get => _isNameAnnotationChecked;
            // Each of the six toggles stores its flag and passes it to its own Set* method, which
            // calls a different service method. The matching Is*Enabled property is set by a
            // separate handler.
            set { _isNameAnnotationChecked = value; SetNameAnnotationsChecked(value); }
        }

        public bool IsNameAnnotationEnabled { get; private set; }

        private bool _isElevationAnnotationChecked;

        public bool IsElevationAnnotationChecked
        {
            get => _isElevationAnnotationChecked;
            set { _isElevationAnnotationChecked = value; SetElevationAnnotationsChecked(value); }
        }

        public bool IsElevationAnnotationEnabled { get; private set; }

        private bool _isXyAnnotationChecked;

        public bool IsXyAnnotationChecked
        {
            get => _isXyAnnotationChecked;
            set { _isXyAnnotationChecked = value; SetXyAnnotationsChecked(value); }
        }

        public bool IsXyAnnotationEnabled { get; private set; }

        private bool _isVolumeAnnotationChecked;

        public bool IsVolumeAnnotationChecked
        {
            get => _isVolumeAnnotationChecked;
            set { _isVolumeAnnotationChecked = value; SetVolumeAnnotationsChecked(value); }
        }

        public bool IsVolumeAnnotationEnabled { get; private set; }

        private bool _isSpotHeightAnnotationChecked;

        public bool IsSpotHeightAnnotationChecked
        {
            get => _isSpotHeightAnnotationChecked;
            // This toggle is forwarded through SetDifferenceAnnotationsChecked.
            set { _isSpotHeightAnnotationChecked = value; SetDifferenceAnnotationsChecked(value); }
        }

        public bool IsSpotHeightAnnotationEnabled { get; private set; }

        private bool _isAreaAnnotationChecked;

        public bool IsAreaAnnotationChecked
        {
            get => _isAreaAnnotationChecked;
            set { _isAreaAnnotationChecked = value; SetAreaAnnotationsChecked(value); }
        }

        public bool IsAreaAnnotationEnabled { get; private set; }

        protected override void OnDisplayMeasurementSystemChanged(
            Nullable<UnitSet> oldMeasurementSystem, Nullable<UnitSet> newMeasurementSystem)
        {
            // Starts from the current value and changes it only when a conversion is possible.
            var activeSelectionSpotHeightSpacing = ActiveSelectionSpotHeightSpacing;
            // A conversion needs both units. When either system is null, the spacing is carried
            // over unchanged.
            if (null != oldMeasurementSystem && null != newMeasurementSystem)
            {
                activeSelectionSpotHeightSpacing = MeasurementSystemHelper.ConvertTo(
                    ((UnitSet) oldMeasurementSystem).LengthUnit,
                    ((UnitSet) newMeasurementSystem).LengthUnit,
                    ActiveSelectionSpotHeightSpacing);
            }

            // With no new system the abbreviation is empty, leaving only the numeric part of the
            // template.
            var abbreviation = null == newMeasurementSystem
                ? string.Empty : MeasurementSystemHelper.Abbreviation(((UnitSet) newMeasurementSystem).LengthUnit);
            SpotHeightSpacingDisplayFormat = string.Format(SpotHeightSpacingDisplayFormatTemplate, abbreviation);
            // A null unit is passed on as null, and GetSpotHeightSpacingMinimum then uses meters.
            SpotHeightSpacingMinimum = GetSpotHeightSpacingMinimum(null == newMeasurementSystem
                ? (LengthUnit?) null
                : ((UnitSet) newMeasurementSystem).LengthUnit);

            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                // The selection setter updates the active value only when the flag lets its call
                // through, so the next line assigns it explicitly.
                SelectionSpotHeightSpacing = activeSelectionSpotHeightSpacing;
                ActiveSelectionSpotHeightSpacing = activeSelectionSpotHeightSpacing;
            }
        }

        private static double GetSpotHeightSpacingMinimum(LengthUnit? lengthUnit)
        {
            // Meter is used when no unit is given. The visitor dispatches on the unit and leaves
            // the minimum in Result.
            if (null == lengthUnit) lengthUnit = LengthUnit.Meter;

            var visitor = new GetSpotHeightSpacingMinimumLengthUnitVisitor();
            visitor.Visit(((LengthUnit) lengthUnit));
            return visitor.Result;
        }

        private async void InitializeViewModel()
        {
            // The scope also covers the awaited load, so the code after the await still writes
            // inside it. InitializeViewModelBase runs only after the scope is disposed.
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                var annotationStylingSettings = await _annotationService.BuildStylingSettingsAsync();

                ActiveTextColor = annotationStylingSettings.TextColor.ToMediaColor();
                // The selection starts equal to the loaded value, so the selected and active
                // colours agree after loading.
                SelectionTextColor = ActiveTextColor;

                ActiveTextSize = annotationStylingSettings.TextSize;
                SelectionTextSize = ActiveTextSize;

                // Uses DefaultMeasurementSystem here; later unit changes arrive through
                // OnDisplayMeasurementSystemChanged.
                var abbreviation = MeasurementSystemHelper.Abbreviation(DefaultMeasurementSystem.LengthUnit);
                SpotHeightSpacingDisplayFormat = string.Format(SpotHeightSpacingDisplayFormatTemplate, abbreviation);
                SpotHeightSpacingMinimum = GetSpotHeightSpacingMinimum(DefaultMeasurementSystem.LengthUnit);
            }

            InitializeViewModelBase();
        }

        private async void SetNameAnnotationsChecked(bool isChecked)
        {
            // No setter awaits its Set* method. A property write therefore returns before the
            // service call finishes, and an exception from the call is raised on the
            // synchronization context, not in the setter.
            if (_mustPropagateChangesToService) await _annotationService.ApplySelectedItemStylesAsync(isChecked);
        }

        private async void SetElevationAnnotationsChecked(bool isChecked)
        {
            if (_mustPropagateChangesToService) await _annotationService.ApplyAllStylesAsync(isChecked);
        }

        private async void SetXyAnnotationsChecked(bool isChecked)
        {
            if (_mustPropagateChangesToService) await _annotationService.ApplyPendingStylesAsync(isChecked);
        }

        private async void SetVolumeAnnotationsChecked(bool isChecked)
        {
            if (_mustPropagateChangesToService) await _annotationService.ApplyNestedStylesAsync(isChecked);
        }

        private async void SetDifferenceAnnotationsChecked(bool isChecked)
        {
            if (_mustPropagateChangesToService) await _annotationService.ApplyAnnotationStylesAsync(isChecked);
        }

        private async void SetAreaAnnotationsChecked(bool isChecked)
        {
            if (_mustPropagateChangesToService) await _annotationService.ApplyBatchStylesAsync(isChecked);
        }

        private async void SetSelectedTextColor(Nullable<Color> mediaColor)
        {
            if (_mustPropagateChangesToService && null != mediaColor)
            {
                // Active is updated before the await, so a null-value fallback arriving meanwhile
                // already sees the new colour. The WPF colour is converted back to the domain type
                // for the service.
                ActiveTextColor = (Color) mediaColor;
                await _annotationService.ApplyTextColorAsync(((Color) mediaColor).ToColor());
            }
        }

        private async void SetSelectedTextSize(TextSize? textSize)
        {
            if (_mustPropagateChangesToService && null != textSize)
            {
                // The same rule as for colour: null is skipped, and otherwise the active size
                // follows the selection.
                ActiveTextSize = (TextSize) textSize;
                await _annotationService.ApplyTextSizeAsync((TextSize) textSize);
            }
        }

        private async void SetSelectedSpotHeightSpacing(Nullable<double> spotHeightSpacing)
        {
            if (_mustPropagateChangesToService && null != spotHeightSpacing)
            {
                // The spacing is passed to ScaleAnnotationSizesAsync as given, and the active
                // value tracks it for later null fallbacks.
                ActiveSelectionSpotHeightSpacing = (double) spotHeightSpacing;
                await _annotationService.ScaleAnnotationSizesAsync((double) spotHeightSpacing);
            }
        }

        /// <summary>
        /// Marked as used implicitly, like the handlers below, so it is reached by something other
        /// than a direct call in this class.
        /// </summary>
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void ContextualAnnotateRibbonGroupIsVisibleChangedHandler(bool isVisible)
        {
            ContextualAnnotateRibbonGroupIsVisible = isVisible;
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void IsNameAnnotationCheckedChanged(bool areShown)
        {
            // Incoming toggle state is written inside the scope, so the setter's forwarding to the
            // service runs under the flag this scope is activated on.
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                IsNameAnnotationChecked = areShown;
            }
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void IsElevationAnnotationCheckedChanged(bool areShown)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                IsElevationAnnotationChecked = areShown;
            }
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void IsXyAnnotationCheckedChanged(bool areShown)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                IsXyAnnotationChecked = areShown;
            }
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void IsVolumeAnnotationCheckedChanged(bool areShown)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                IsVolumeAnnotationChecked = areShown;
            }
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void IsSpotHeightAnnotationCheckedChanged(bool areShown)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                IsSpotHeightAnnotationChecked = areShown;
            }
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void IsAreaAnnotationCheckedChanged(bool areShown)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                IsAreaAnnotationChecked = areShown;
            }
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void SelectedTextColorChangedHandler(Tuple<Nullable<Core.Common.Toolkit.Color.Color>, bool> tuple)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                // A null colour keeps the selection on ActiveTextColor. Otherwise the domain
                // colour is converted through WpfColorFacade. The tuple's bool item is not read.
                SelectionTextColor = null == tuple.Item1
                    ? ActiveTextColor
                    : ((Color) ((Nullable<Color>) WpfColorFacade.ToMediaColor(
                        (Core.Common.Toolkit.Color.Color) tuple.Item1)));
            }
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void SelectedTextSizeChangedHandler(Tuple<Nullable<TextSize>, bool> tuple)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                // A null size falls back to ActiveTextSize, and the bool item is ignored here too.
                SelectionTextSize = null == tuple.Item1
                    ? ActiveTextSize
                    : ((Nullable<TextSize>) (TextSize) tuple.Item1);
            }
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void SelectedSpotHeightSpacingChangedHandler(Tuple<Nullable<double>, bool> tuple)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                // A null spacing falls back to ActiveSelectionSpotHeightSpacing, and the bool item
                // is ignored.
                SelectionSpotHeightSpacing = null == tuple.Item1
                    ? ActiveSelectionSpotHeightSpacing
                    : ((Nullable<double>) (double) tuple.Item1);
            }
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void IsAnnotationStylingEnabledChangedHandler(bool allowed)
        {
            // The enabled handlers are plain assignments with no scope, because none of these
            // properties has a Set* method that calls the service.
            IsAnnotationStylingEnabled = allowed;
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void IsNameAnnotationEnabledChangedHandler(bool allowed)
        {
            IsNameAnnotationEnabled = allowed;
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void IsElevationAnnotationEnabledChangedHandler(bool allowed)
        {
            IsElevationAnnotationEnabled = allowed;
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void XyAnnotationEnabledChangedHandler(bool allowed)
        {
            IsXyAnnotationEnabled = allowed;
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void VolumeAnnotationEnabledChangedHandler(bool allowed)
        {
            IsVolumeAnnotationEnabled = allowed;
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void IsSpotHeightAnnotationEnabledChangedHandler(bool allowed)
        {
            IsSpotHeightAnnotationEnabled = allowed;
        }

        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private void IsAreaAnnotationEnabledChangedHandler(bool allowed)
        {
            IsAreaAnnotationEnabled = allowed;
        }
    }
}
