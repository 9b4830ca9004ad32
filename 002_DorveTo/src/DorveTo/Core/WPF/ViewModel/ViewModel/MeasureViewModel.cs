/*
 * Keeps two sets of measurement style values (line color, text color, text size, slope style): the
 * Active ones, which match what was loaded from or saved to IMeasurementStyleService, and the
 * nullable Selection ones bound to the view. At construction the saved style is fetched and copied
 * into both sets, and only then is the base view model initialized. Setting a Selection property
 * calls its SetSelected* method, which copies a non-null value into Active and saves it to the
 * service. The private *Changed handlers write incoming selection updates back into the Selection
 * properties.
 */
using System;
using System.Linq;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.WPF.Common.Color;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using PostSharp.Patterns.Model;
using Color = System.Windows.Media.Color;
using ToolkitColor = DorveTo.Core.Common.Toolkit.Color.Color;

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    [NotifyPropertyChanged]
    internal partial class MeasureViewModel : InputModeViewModelBase
    {
        private readonly IMeasurementStyleService _measureFeatureService;
        /// <summary>
        /// Read as a bool by each SetSelected* method, which saves nothing while it is false; the
        /// same instance is handed to every NoPropertyChangedPropagationScope that wraps
        /// assignments not picked by the user.
        /// </summary>
        private readonly PropagationFlag _mustPropagateChangesToService = true;

        // By choice the preset colors shall not change during application runtime.
        [SafeForDependencyAnalysis]
        public Color[] PresetDrawColors { get; } = DrawColors.PresetColors.Select(color => color.ToMediaColor()).ToArray();

        public override bool IsEnabled =>
            IsInNormalProjectRun && !IsAppBusy;

        /// <summary>
        /// The saved measurement style is loaded first; the view model follows the application
        /// state once it is shown.
        /// </summary>
        public MeasureViewModel(IViewModelObservables viewModelObservables, IViewModelInputModeKeeper viewModelInputModeKeeper, IMeasurementStyleService measureFeatureService)
            : base(viewModelObservables, viewModelInputModeKeeper, false)
        {
            _measureFeatureService = measureFeatureService;
            // InitializeViewModel is async void, so the constructor returns before the style is
            // loaded, and the Active and Selection properties keep their defaults until the
            // service call completes.
            InitializeViewModel();
        }

        /// <summary>
        /// The Active properties change only in InitializeViewModel and the SetSelected* methods,
        /// and are the fallback when a selection update carries no value.
        /// </summary>
        public Color ActiveMeasurementLineColor { get; private set; }

        public Color ActiveMeasurementTextColor { get; private set; }

        public TextSize ActiveMeasurementTextSize { get; private set; }

        public SlopeMeasurementStyle ActiveMeasurementSlopeStyle { get; private set; }

        /// <summary>
        /// Backing fields for the Selection properties; null stands for no single shared value.
        /// </summary>
        private Color? _selectionMeasurementLineColor;
        private Color? _selectionMeasurementTextColor;
        private TextSize? _selectionMeasurementTextSize;
        private SlopeMeasurementStyle? _selectionMeasurementSlopeStyle;

        /// <summary>The line color of the selected measurements (null when they differ); a color picked here is saved.</summary>
        public Color? SelectionMeasurementLineColor
        {
            get => _selectionMeasurementLineColor;
            // Assigning null still calls SetSelectedMeasurementLineColor, which then leaves the
            // Active color and the service untouched.
            set { _selectionMeasurementLineColor = value; SetSelectedMeasurementLineColor(); }
        }

        public Color? SelectionMeasurementTextColor
        {
            get => _selectionMeasurementTextColor;
            set { _selectionMeasurementTextColor = value; SetSelectedMeasurementTextColor(); }
        }

        public TextSize? SelectionMeasurementTextSize
        {
            get => _selectionMeasurementTextSize;
            set { _selectionMeasurementTextSize = value; SetSelectedMeasurementTextSize(); }
        }

        public SlopeMeasurementStyle? SelectionMeasurementSlopeStyle
        {
            get => _selectionMeasurementSlopeStyle;
            set { _selectionMeasurementSlopeStyle = value; SetSelectedMeasurementSlopeStyle(); }
        }

        public bool ContextualMeasurementStylingIsVisible { get; private set; }

        public bool ContextualMeasurementSlopeStylingIsVisible { get; private set; }

        private async void InitializeViewModel()
        {
            // Each Selection assignment below calls its SetSelected* method, which saves only
            // while the flag reads true; the scope is activated with that flag around the whole
            // load.
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                var measurementStylingSettings = await _measureFeatureService.GetMeasurementStyle();

                ActiveMeasurementLineColor = measurementStylingSettings.LineColor.ToMediaColor();
                // Active is set before Selection, so both sets start out equal.
                SelectionMeasurementLineColor = ActiveMeasurementLineColor;

                ActiveMeasurementTextColor = measurementStylingSettings.TextColor.ToMediaColor();
                SelectionMeasurementTextColor = ActiveMeasurementTextColor;

                ActiveMeasurementTextSize = measurementStylingSettings.TextSize;
                SelectionMeasurementTextSize = ActiveMeasurementTextSize;

                ActiveMeasurementSlopeStyle = measurementStylingSettings.SlopeMeasurementStyle;
                SelectionMeasurementSlopeStyle = ActiveMeasurementSlopeStyle;
            }

            // Runs after the scope closes, so the base class starts only once the saved style is
            // in place.
            InitializeViewModelBase();
        }

        private void ContextualMeasurementStylingIsVisibleChanged(bool isVisible)
        {
            ContextualMeasurementStylingIsVisible = isVisible;
        }

        private void ContextualMeasurementSlopeStylingIsVisibleChanged(bool isVisible)
        {
            ContextualMeasurementSlopeStylingIsVisible = isVisible;
        }

        /// <summary>
        /// When info.Item2 is true the Selection property is cleared to null whatever Item1 holds;
        /// otherwise it takes Item1 as a media color, or the Active color when Item1 is null.
        /// Example: (null, false) gives ActiveMeasurementLineColor, (red, true) gives null.
        /// </summary>
        private void SelectionMeasurementLineColorChanged(Tuple<ToolkitColor?, bool> info)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                if (info.Item2)
                {
                    SelectionMeasurementLineColor = null;
                    return;
                }

                SelectionMeasurementLineColor = info.Item1.HasValue ? info.Item1.Value.ToMediaColor() : ActiveMeasurementLineColor;
            }
        }

        /// <summary>
        /// Same rule as the line color handler, falling back to ActiveMeasurementTextColor.
        /// </summary>
        private void SelectionMeasurementTextColorChanged(Tuple<ToolkitColor?, bool> info)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                if (info.Item2)
                {
                    SelectionMeasurementTextColor = null;
                    return;
                }

                SelectionMeasurementTextColor = info.Item1.HasValue ? info.Item1.Value.ToMediaColor() : ActiveMeasurementTextColor;
            }
        }

        /// <summary>
        /// Same rule; TextSize values pass through without conversion.
        /// </summary>
        private void SelectionMeasurementTextSizeChanged(Tuple<TextSize?, bool> info)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                if (info.Item2)
                {
                    SelectionMeasurementTextSize = null;
                    return;
                }

                SelectionMeasurementTextSize = info.Item1.HasValue ? info.Item1.Value : ActiveMeasurementTextSize;
            }
        }

        /// <summary>
        /// Same rule, falling back to ActiveMeasurementSlopeStyle.
        /// </summary>
        private void SelectionMeasurementSlopeStyleChanged(Tuple<SlopeMeasurementStyle?, bool> info)
        {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                if (info.Item2)
                {
                    SelectionMeasurementSlopeStyle = null;
                    return;
                }

                SelectionMeasurementSlopeStyle = info.Item1.HasValue ? info.Item1.Value : ActiveMeasurementSlopeStyle;
            }
        }

        /// <summary>
        /// Active is updated before the await, so it shows the pick while the save is still
        /// running; being async void, a failing SetLineColor call is not seen by the setter that
        /// started it.
        /// </summary>
        private async void SetSelectedMeasurementLineColor()
        {
            if (_mustPropagateChangesToService && SelectionMeasurementLineColor != null)
            {
                ActiveMeasurementLineColor = SelectionMeasurementLineColor.Value;
                await _measureFeatureService.SetLineColor(ActiveMeasurementLineColor.ToColor());
            }
        }

        private async void SetSelectedMeasurementTextColor()
        {
            if (_mustPropagateChangesToService && SelectionMeasurementTextColor != null)
            {
                ActiveMeasurementTextColor = SelectionMeasurementTextColor.Value;
                // The text color is saved through the service's SetValueColor.
                await _measureFeatureService.SetValueColor(ActiveMeasurementTextColor.ToColor());
            }
        }

        private async void SetSelectedMeasurementTextSize()
        {
            if (_mustPropagateChangesToService && SelectionMeasurementTextSize != null)
            {
                ActiveMeasurementTextSize = SelectionMeasurementTextSize.Value;
                await _measureFeatureService.SetTextSize(ActiveMeasurementTextSize);
            }
        }

        private async void SetSelectedMeasurementSlopeStyle()
        {
            if (_mustPropagateChangesToService && SelectionMeasurementSlopeStyle != null)
            {
                ActiveMeasurementSlopeStyle = SelectionMeasurementSlopeStyle.Value;
                // As in the other SetSelected* methods, a null selection never reaches the
                // service, so it keeps the last saved slope style.
                await _measureFeatureService.SetSlopeStyle(ActiveMeasurementSlopeStyle);
            }
        }
    }
}
