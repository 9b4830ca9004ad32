/*
 * Maps incoming selection styling values onto the view model's Selection properties, drives the
 * TIN and contour show/hide toggles, and supplies small getters for labels, palettes and option
 * lists. Each Apply method takes a tuple whose second item, when true, resets the selection value.
 * Otherwise it uses the first item, falling back to the matching Active value when that item is
 * null. These assignments run inside a NoPropertyChangedPropagationScope activated with
 * _mustPropagateChangesToService. Each toggle flips one visibility flag, and if both flags would
 * then be hidden it switches the other one back on, so a toggle never leaves both TIN and contours
 * hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Color;
using DorveTo.Core.Common.Toolkit.Enum;
using DorveTo.Core.Resources.L10N.GUI;
using DorveTo.Core.WPF.Common.Color;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Core.WPF.ViewModel.ViewModel {
    internal partial class StylingViewModel : ViewModelBase {

        /// <summary>
        /// When Item2 is true the thickness is cleared to null whatever Item1 holds. Otherwise
        /// Item1 is used, and a null Item1 falls back to ActiveLineThickness, so (null, false)
        /// copies the active thickness.
        /// </summary>
        private void ApplySelectionLineThickness(Tuple<LineThickness?, bool> info) {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this)) {
                if (info.Item2) {
                    SelectionLineThickness = null;
                    return;
                }
                LineThickness? value = info.Item1;
                SelectionLineThickness = value ?? ActiveLineThickness;
            }
        }

        /// <summary>
        /// Follows the same rule as ApplySelectionLineThickness, with ActiveTinLineThickness as the
        /// fallback.
        /// </summary>
        private void ApplySelectionTinLineThickness(Tuple<LineThickness?, bool> info) {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this)) {
                if (info.Item2) {
                    SelectionTinLineThickness = null;
                    return;
                }
                LineThickness? value = info.Item1;
                SelectionTinLineThickness = value ?? ActiveTinLineThickness;
            }
        }

        /// <summary>
        /// Follows the same pattern for the contour interval: (2.5, false) sets 2.5, (null, false)
        /// takes ActiveContourInterval, and (x, true) sets null for any x.
        /// </summary>
        private void ApplySelectionContourInterval(Tuple<double?, bool> info) {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this)) {
                if (info.Item2) {
                    SelectionContourInterval = null;
                    return;
                }
                double? value = info.Item1;
                SelectionContourInterval = value ?? ActiveContourInterval;
            }
        }

        /// <summary>
        /// The reset case sets false rather than null, because this property takes plain booleans.
        /// (null, false) copies ActiveShowSurfaceTin.
        /// </summary>
        private void ApplySelectionShowSurfaceTin(Tuple<bool?, bool> info) {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this)) {
                if (info.Item2) {
                    SelectionShowSurfaceTin = false;
                    return;
                }
                bool? value = info.Item1;
                SelectionShowSurfaceTin = value ?? ActiveShowSurfaceTin;
            }
        }

        /// <summary>
        /// Mirrors ApplySelectionShowSurfaceTin for the contour flag, falling back to
        /// ActiveShowSurfaceContours.
        /// </summary>
        private void ApplySelectionShowSurfaceContours(Tuple<bool?, bool> info) {
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateChangesToService, this)) {
                if (info.Item2) {
                    SelectionShowSurfaceContours = false;
                    return;
                }
                bool? value = info.Item1;
                SelectionShowSurfaceContours = value ?? ActiveShowSurfaceContours;
            }
        }


        /// <summary>
        /// Flips the TIN flag and notifies through OnShowSurfaceTinChanged. If TIN and contours are
        /// now both hidden, it turns contours back on and notifies that change too. For example,
        /// with TIN shown and contours hidden, toggling TIN makes TIN false, so contours becomes
        /// true.
        /// </summary>
        private void ToggleSurfaceTin() {
            SelectionShowSurfaceTin = !SelectionShowSurfaceTin;

            OnShowSurfaceTinChanged();
            // Do not bind to the menu item state, because it will then automatically toggle its value when it is clicked wether we want it or not.
            if (!SelectionShowSurfaceTin && !SelectionShowSurfaceContours) {
                SelectionShowSurfaceContours = true;
                OnShowSurfaceContoursChanged();
            }
        }

        /// <summary>
        /// Mirror image of ToggleSurfaceTin: hiding contours while TIN is already hidden turns TIN
        /// back on.
        /// </summary>
        private void ToggleSurfaceContours() {
            SelectionShowSurfaceContours = !SelectionShowSurfaceContours;

            OnShowSurfaceContoursChanged();
            // Do not bind to the menu item state, because it will then automatically toggle its value when it is clicked wether we want it or not.
            if (!SelectionShowSurfaceTin && !SelectionShowSurfaceContours) {
                SelectionShowSurfaceTin = true;
                OnShowSurfaceTinChanged();
            }
        }


        /// <summary>The styling group's show/hide TIN button (its header is ShowTinHeader).</summary>
        public ICommand ToggleSurfaceTinCommand => new RelayCommand(ToggleSurfaceTin);

        /// <summary>The styling group's show/hide contours button (its header is ShowContoursHeader).</summary>
        public ICommand ToggleSurfaceContoursCommand => new RelayCommand(ToggleSurfaceContours);

        private System.Windows.Media.Color[] GetColorPalette() {
            return PresetDrawColors;
        }

        /// <summary>
        /// Builds the label from the active shape and the active colour, which is converted with
        /// ToColor first.
        /// </summary>
        private string GetActivePointSymbolLabel() {
            return CreatePointSymbolGuiLabelIfNeeded(ActivePointSymbolShape, ActivePointSymbolColor.ToColor());
        }

        /// <summary>
        /// Needs both the selection shape and the selection colour. If either is null, the label
        /// falls back to ActivePointSymbolGuiLabelFilename.
        /// </summary>
        private string GetSelectionPointSymbolLabel() {
            if (SelectionPointSymbolShape != null && SelectionPointSymbolColor != null)
                return CreatePointSymbolGuiLabelIfNeeded(SelectionPointSymbolShape.Value, SelectionPointSymbolColor.Value.ToColor());
            return ActivePointSymbolGuiLabelFilename;
        }

        private Dictionary<double, string> GetContourLabels() {
            return ContourIntervalDistancesForDisplay;
        }

        private void SetContourLabels(Dictionary<double, string> value) {
            ContourIntervalDistancesForDisplay = value;
        }

        /// <summary>
        /// Chooses between two resolved strings by the current TIN flag.
        /// GetSurfaceContoursToggleText uses the same pair for the contour flag.
        /// </summary>
        private string GetSurfaceTinToggleText() {
            if (!SelectionShowSurfaceTin)
                return StringResolver.ResolveString(-1973149102);
            return StringResolver.ResolveString(-1973149153);
        }

        /// <summary>
        /// When TIN is hidden the header offers to show it, otherwise it offers to hide it.
        /// </summary>
        private string GetShowTinMenuHeader() {
            if (!SelectionShowSurfaceTin)
                return RibbonStrings.StylingShowTin_MenuItemHeader;
            return RibbonStrings.StylingHideTin_MenuItemHeader;
        }


        private IEnumerable<string> GetLabelNames() {
            return FontFamilies;
        }

        private string GetSurfaceContoursToggleText() {
            if (!SelectionShowSurfaceContours)
                return StringResolver.ResolveString(-1973149102);
            return StringResolver.ResolveString(-1973149153);
        }

        /// <summary>
        /// Same choice as GetShowTinMenuHeader, driven by the contour flag.
        /// </summary>
        private string GetShowContoursMenuHeader() {
            if (!SelectionShowSurfaceContours)
                return RibbonStrings.StylingShowContours_MenuItemHeader;
            return RibbonStrings.StylingHideContours_MenuItemHeader;
        }


        private IEnumerable<string> GetContourNames() {
            return LineStyleNames;
        }

        /// <summary>
        /// ToList materialises the localized descriptions for the application culture, so the loop
        /// and the caller share the same objects. Each item's ExtensionData is set to its thickness
        /// in pixels, and those values travel with the returned items.
        /// </summary>
        private IEnumerable<EnumValueDescription<LineThickness>> GetLineThicknessOptions() {
            List<EnumValueDescription<LineThickness>> allValuesAndL10NDescriptions = EnumL10NDescriptionFacade.GetAllValuesAndL10NDescriptions<LineThickness>(CultureHelper.GetApplicationCulture()).ToList();
            foreach (var valueAndDescription in allValuesAndL10NDescriptions) {
                var currentLineThickness = valueAndDescription.Value;
                valueAndDescription.ExtensionData = currentLineThickness.GetTicknessInPixels();
            }
            return allValuesAndL10NDescriptions;
        }
    }
}
