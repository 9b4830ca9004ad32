/*
 * Forwards locally changed display settings to the user terrain lens service. Each handler reads
 * its boxed flag and, only when the flag is true, awaits one service setter. Colors pass through
 * ToColor first. The boolean handler sends the inverse and wraps the call in a
 * NoPropertyChangedPropagationScope.
 */
namespace DorveTo.Vs.WPF.ViewModel.TerrainLens
{
   using System;
   using System.Windows.Media;
   using Core.WPF.Common.Color;
   using Core.WPF.ViewModel.Infrastructure;

   internal partial class VsTerrainLensViewModel : ViewModelBase
   {
      private async void HandleTargetOfLocalCopyOfDisplayedMajorContourColorChanged(Color color)
      {
         StructBox<bool> value = _mustPropagateMajorContourColorToService;
         if ((bool)value)
         {
            // ConfigureAwait(false) lets the continuation run off the captured context; nothing
            // after the await touches the UI.
            await _userTerrainLensService.SetMidColor(color.ToColor()).ConfigureAwait(false);
         }
         return;
      }

      private async void HandleTargetOfLocalCopyOfDisplayedMinorContourColorChanged(Color color)
      {
         StructBox<bool> value = _mustPropagateMinorContourColorToService;
         if ((bool)value)
         {
            await _userTerrainLensService.SetHighColor(color.ToColor()).ConfigureAwait(false);
         }
         return;
      }

      private async void HandleTargetOfLocalCopyOfDisplayedSlopeDirectionArrowColorChanged(Color color)
      {
         StructBox<bool> value = _mustPropagateSlopeDirectionArrowColorToService;
         if ((bool)value)
         {
            await _userTerrainLensService.SetLowColor(color.ToColor()).ConfigureAwait(false);
         }
         return;
      }

      private async void HandleTargetOfLocalCopyOfDisplayedUseDynamicContourIntervalChanged(bool useUserContourInterval)
      {
         StructBox<bool> value = _mustPropagateUseDynamicContourIntervalToService;
         if ((bool)value)
         {
            // The scope is disposed only after the awaited call finishes. The value is negated, so
            // a true useUserContourInterval is sent as false to SetShowLegend.
            using (NoPropertyChangedPropagationScope.Activate(_mustPropagateUseDynamicContourIntervalToService, this))
            {
               await _userTerrainLensService.SetShowLegend(!useUserContourInterval).ConfigureAwait(false);
            }
         }
         return;
      }
   }
}
