/*
 * Loads the drawing style and the contour interval choices into the styling view-model, and
 * rebuilds the contour interval labels when the display measurement system changes. Initialize
 * first maps each converted contour interval distance to a formatted label. It then reads the
 * current drawing style and copies each setting into an Active property and its matching Selection
 * property, all inside a NoPropertyChangedPropagationScope. It finishes by calling
 * InitializeViewModelBase. OnDisplayMeasurementSystemChanged repeats only the label step, using
 * the new length unit.
 */
using MathNet.Numerics;
using PostSharp.Patterns.Contracts;
using PostSharp.Patterns.Model;
using PostSharp.Patterns.Threading;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Domain.MeasurementSystem;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit;
using DorveTo.Core.Common.Toolkit.Collection;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.Resources.L10N.Common;
using DorveTo.Core.WPF.Common.Color;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using DorveTo.Engine.Feature.Contract.Feature.Drawing;

namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    /// <summary>
    /// Provides operations on the view-model for styling in general.
    /// </summary>
    [NotifyPropertyChanged]
    internal partial class StylingViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes the view-model.
        /// </summary>
        [Reentrant]
        public virtual async void Initialize()
        {
            // Fill the collections.
            var contourIntervalDistancesForDisplay = new Dictionary<double, string>();
            // The distance symbol joined with the default unit's abbreviation serves as the
            // composite format passed to string.Format for each distance.
            string distFormat = GlobalResource.SymbolForDistance
                + MeasurementSystemHelper.Abbreviation(ViewModelBase.DefaultMeasurementSystem.LengthUnit);
            // The awaited conversion yields the interval distances in the default length unit, and
            // the labels below are built from these converted values.
            IReadOnlyList<double> contourIntervalDistances = await _contourLineService
                .ConvertLengthsAsync(ViewModelBase.DefaultMeasurementSystem.LengthUnit);
            // Dictionary.Add throws on a duplicate key, so two intervals that convert to the same
            // double would fault this async void method.
            foreach (double distance in contourIntervalDistances)
                contourIntervalDistancesForDisplay.Add(distance, string.Format(distFormat, distance));
            // The filled dictionary replaces the property in one assignment.
            ContourIntervalDistancesForDisplay = contourIntervalDistancesForDisplay;

            // Fill in the View Model.
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this))
            {
                // Every assignment below runs while the scope, activated with
                // _mustPropagateChangesToService, is active. The scope is disposed before
                // InitializeViewModelBase is called.
                DrawStylingSettings settings = await _drawStylingService.GetDrawingStyle();
                // Draw point settings:
                this.ActivePointSymbolColor = WpfColorFacade.ToMediaColor(settings.PointSymbolColor);
                // Each Selection property starts equal to its Active counterpart. The colour is
                // converted only once and then reused.
                this.SelectionPointSymbolColor = this.ActivePointSymbolColor;
                this.ActivePointSymbolShape = settings.PointSymbolShape;
                this.SelectionPointSymbolShape = this.ActivePointSymbolShape;
                this.ActivePointSymbolSize = settings.PointSymbolSize;
                this.SelectionPointSymbolSize = this.ActivePointSymbolSize;
                // Draw line settings:
                this.ActiveLineColor = WpfColorFacade.ToMediaColor(settings.LineColor);
                // The line settings follow the same Active-then-Selection pattern.
                this.SelectionLineColor = this.ActiveLineColor;
                this.ActiveLineThickness = settings.LineThickness;
                this.SelectionLineThickness = this.ActiveLineThickness;
                // Draw contour line settings:
                this.ActiveContourInterval = settings.ContourInterval;
                // The contour interval, colour and visibility flag are mirrored the same way.
                this.SelectionContourInterval = this.ActiveContourInterval;
                this.ActiveContourLineColor = WpfColorFacade.ToMediaColor(settings.ContourLineColor);
                this.SelectionContourLineColor = this.ActiveContourLineColor;
                this.ActiveShowSurfaceContours = settings.ShowSurfaceContours;
                this.SelectionShowSurfaceContours = this.ActiveShowSurfaceContours;
                // Draw triangulated irregular network settings:
                this.ActiveTinLineThickness = settings.TinLineThickness;
                // The triangulated irregular network thickness, colour and visibility flag are
                // mirrored last.
                this.SelectionTinLineThickness = this.ActiveTinLineThickness;
                this.ActiveTinLineColor = WpfColorFacade.ToMediaColor(settings.TinLineColor);
                this.SelectionTinLineColor = this.ActiveTinLineColor;
                this.ActiveShowSurfaceTin = settings.ShowSurfaceTin;
                this.SelectionShowSurfaceTin = this.ActiveShowSurfaceTin;
            }

            // Initialize the view-model-base.
            InitializeViewModelBase();
        }

        /// <summary>
        /// Updates the measurement-system.
        /// </summary>
        [Reentrant]
        protected override async void OnDisplayMeasurementSystemChanged(UnitSet? oldMeasurementSystem, UnitSet? newMeasurementSystem)
        {
            // Fill the collections.
            IReadOnlyList<double> contourIntervalDistances = await _contourLineService
                .ConvertLengthsAsync(newMeasurementSystem?.LengthUnit);
            // When no measurement system is given, there is no abbreviation and the format is the
            // symbol alone. In that case ConvertLengthsAsync above also received a null length
            // unit.
            string distFormat = GlobalResource.SymbolForDistance
                + ((newMeasurementSystem.HasValue
                    ? MeasurementSystemHelper.Abbreviation(newMeasurementSystem.Value.LengthUnit)
                    : null)
                ?? string.Empty);
            // A fresh dictionary is built rather than editing the shown one, with the same
            // duplicate-key rule as in Initialize.
            var contourIntervalDistancesForDisplay = new Dictionary<double, string>();
            foreach (double distance in contourIntervalDistances)
                contourIntervalDistancesForDisplay.Add(distance, string.Format(distFormat, distance));
            // The whole label set is replaced by a single assignment.
            ContourIntervalDistancesForDisplay = contourIntervalDistancesForDisplay;
        }



        #region Properties

        /// <summary>
        /// Gets or sets all contour intervals in a collection (in general a list) with their
        /// associated display string.
        /// </summary>
        public Dictionary<double, string> ContourIntervalDistancesForDisplay { get; private set; }

        #endregion
    }
}
