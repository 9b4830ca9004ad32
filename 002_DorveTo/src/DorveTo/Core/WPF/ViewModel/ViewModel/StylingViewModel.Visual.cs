/*
 * Handlers that react to changes in the selection styling properties: when
 * `_mustPropagateChangesToService` is set, each copies the selected value into its matching Active
 * property and then awaits a call on `_drawStylingService`, so the view model's state is updated
 * before the service call starts.
 */
using System;
using GalaSoft.MvvmLight.CommandWpf;
using PostSharp.Patterns.Contracts;
using PostSharp.Patterns.Model;
using DorveTo.Core.Common.Domain.Drawing;
using DorveTo.Core.WPF.Common.Color;
using DorveTo.Core.WPF.ViewModel.Infrastructure;



namespace DorveTo.Core.WPF.ViewModel.ViewModel
{
    partial class StylingViewModel : ViewModelBase
    {
        public async void OnShowSurfaceContoursChanged()
        {
            // When the flag is false, the selection change stays local: neither the Active
            // property nor the service is touched.
            if (_mustPropagateChangesToService)
            {
                ActiveShowSurfaceContours = SelectionShowSurfaceContours;
                await _drawStylingService.SetLocked(SelectionShowSurfaceContours);
            }
        }

        public async void OnShowSurfaceTinChanged()
        {
            if (_mustPropagateChangesToService)
            {
                ActiveShowSurfaceTin = SelectionShowSurfaceTin;
                await _drawStylingService.SetVisible(SelectionShowSurfaceTin);
            }
        }

        public async void OnSelectionTinLineThicknessChanged()
        {
            // A null thickness selection is ignored, so `ActiveTinLineThickness` keeps its last
            // value.
            if (_mustPropagateChangesToService && SelectionTinLineThickness != null)
            {
                ActiveTinLineThickness = SelectionTinLineThickness.Value;
                await _drawStylingService.SetOutlineThickness(SelectionTinLineThickness.Value);
            }
        }

        public async void OnSelectionTinLineColorChanged()
        {
            if (_mustPropagateChangesToService && SelectionTinLineColor != null)
            {
                ActiveTinLineColor = SelectionTinLineColor.Value;
                await _drawStylingService.SetLabelColor((SelectionTinLineColor.Value).ToColor());
            }
        }
    }
}
