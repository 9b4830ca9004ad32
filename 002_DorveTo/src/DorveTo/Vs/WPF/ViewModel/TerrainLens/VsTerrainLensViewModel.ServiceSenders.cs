/*
 * Pushes terrain lens settings from the view model to the user terrain lens service, with one
 * async void sender per setting. Each sender first checks its own propagate flag and does nothing
 * while that flag is false. Most senders open a NoPropertyChangedPropagationScope, then write a
 * rounded display or selected property and await the service, so those writes happen inside the
 * scope. Callers cannot await these senders.
 */
using System;
using PostSharp.Patterns.Threading;
using DorveTo.Core.Common.Domain.TerrainLens;
using DorveTo.Core.WPF.ViewModel.Infrastructure;
using PostSharp.Patterns.Model;
using PostSharp.Aspects;

namespace DorveTo.Vs.WPF.ViewModel.TerrainLens
{
    internal partial class VsTerrainLensViewModel: ViewModelBase
    {
        /// <summary>
        /// Works from SelectedSlopeSteepnessThresholdPercentage rather than its argument. It snaps
        /// that value, then sends the slope palette together with the threshold as an angle in
        /// degrees.
        /// </summary>
        async void SendSlopeThresholdToServicAsync(double slopeSteepnessThresholdPercentage)
        {
            if ((bool)_mustPropagateSlopeThresholdToService)
            {
                using (var must = NoPropertyChangedPropagationScope.Activate(_mustPropagateSlopeThresholdToService, this))
                {
                    // Snaps values that are within 0.01 of a whole number, so 12.004 becomes 12,
                    // 12.995 becomes 13, and 12.5 stays. For a negative value C# % gives a
                    // fraction of zero or below, so it is always floored, and -3.5 becomes -4.
                    var fraction = SelectedSlopeSteepnessThresholdPercentage % 1d;
                    if (fraction < 0.01)
                        SelectedSlopeSteepnessThresholdPercentage = Math.Floor(SelectedSlopeSteepnessThresholdPercentage);
                    else if (fraction > 0.99)
                        SelectedSlopeSteepnessThresholdPercentage = Math.Ceiling(SelectedSlopeSteepnessThresholdPercentage);
                    // The service takes the palette and the angle in one call, so the current
                    // palette is resolved and sent again with the new threshold.
                    var palette = GetSlopeColorPaletteForString(SelectedSlopeSteepnessColorPalette);
                    var bankAngle = SlopePercentageToAngle(SelectedSlopeSteepnessThresholdPercentage).ToDegrees();
                    await _userTerrainLensService.SetSlopePalette(palette, bankAngle);
                }
            }
        }


        async void SendResetMaximumElevationToServiceAsync(bool enableCustomMaximum)
        {
            if ((bool)_mustPropagateAutoUpdateMaximumElevationToService)
            {
                using (var must = NoPropertyChangedPropagationScope.Activate(_mustPropagateHeightMapMinMaxToService, this))
                {
                    // Sends the negation of the argument, so enabling a custom maximum passes
                    // false.
                    await _userTerrainLensService.SetSmoothShading(!enableCustomMaximum);
                }
            }
        }


        /// <summary>
        /// Maps the palette name and sends it without opening a propagation scope.
        /// </summary>
        async void SendElevationLensColorPaletteToServiceAsync(string palette)
        {
            if ((bool)_mustPropagateElevationColorPaletteToService)
            {
                var elevationPalette = GetElevationColorPaletteForString(palette);
                await _userTerrainLensService.SetElevationPalette(elevationPalette);
            }
        }

        async void SendSlopeColorPaletteToServiceAsync(string palette)
        {
            if ((bool)_mustPropagateSlopeColorPaletteToService)
            {
                var slopePalette = GetSlopeColorPaletteForString(palette);
                // Sends the current threshold, without snapping, alongside the new palette.
                await _userTerrainLensService.SetSlopePalette(slopePalette,SlopePercentageToAngle(SelectedSlopeSteepnessThresholdPercentage).ToDegrees());
            }
        }

                
        async void SendContourIntervalToServiceAsync(double contourInterval)
        {
            if ((bool)_mustPropagateContourIntervalToService)
            {
                using (var must = NoPropertyChangedPropagationScope.Activate(_mustPropagateContourIntervalToService, this))
                {
                    // Rounds to two places, so 1.23456 becomes 1.23. The service gets this rounded
                    // display value, not the raw argument.
                    ContourIntervalForDisplay = Math.Round(contourInterval,2);
                    await _userTerrainLensService.SetContourInterval(ContourIntervalForDisplay);
                }
            }
        }
        async void SendMaximumElevationToServiceAsync(double maximum)
        {
            if ((bool)_mustPropagateHeightMapMinMaxToService)
            {
                using (var must = NoPropertyChangedPropagationScope.Activate(_mustPropagateHeightMapMinMaxToService, this))
                {
                    HeightMapMaximumForDisplay = Math.Round(maximum,2);
                    // The maximum, rounded to two places, is what reaches SetOpacity.
                    await _userTerrainLensService.SetOpacity(HeightMapMaximumForDisplay);
                }
            }
        }

        async void SendMinimumElevationToServiceAsync(double minimum)
        {
            if ((bool)_mustPropagateHeightMapMinMaxToService)
            {
                using (var must = NoPropertyChangedPropagationScope.Activate(_mustPropagateHeightMapMinMaxToService, this))
                {
                    HeightMapMinimumForDisplay = Math.Round(minimum, 2);
                    // The minimum, rounded to two places, is what reaches SetScale.
                    await _userTerrainLensService.SetScale(HeightMapMinimumForDisplay);
                }
            }
        }
    }
}
