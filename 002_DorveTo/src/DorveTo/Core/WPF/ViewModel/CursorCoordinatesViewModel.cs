/*
 * Turns a cursor's terrain coordinates into display strings and decides whether they are shown.
 * ShowCursorCoordinates formats X, Y and Z with the displayed measurement system's number format
 * and marks them valid, while HideCursorCoordinates clears that mark. Visibility also needs a
 * normal project run, and the unit label comes from the same measurement system.
 */
namespace DorveTo.Core.WPF.ViewModel
{
   using PostSharp.Patterns.Model;
   using DorveTo.Core.Common.Domain.MeasurementSystem;
   using DorveTo.Core.Common.Facade;
   using DorveTo.Core.WPF.ViewModel.Contract;
   using DorveTo.Core.WPF.ViewModel.Infrastructure;

   internal class CursorCoordinatesViewModel : ViewModelBase
   {
      private const string CoordinateFormatTemplate = "0.00";

      private bool areValidTerrainCoordinates;

      public string CoordinateFormat { get; private set; }

      /// <summary>
      /// Both conditions must hold, so valid coordinates outside a normal project run stay hidden.
      /// </summary>
      public bool AreMouseCursorTerrainCoordinatesVisible => this.IsInNormalProjectRun && this.areValidTerrainCoordinates;

      public string XForDisplay { get; private set; }

      public string YForDisplay { get; private set; }

      public string ZForDisplay { get; private set; }

      [SafeForDependencyAnalysis]
      public string DisplayMeasurementLinearUnit => this.GetDisplayedLinearUnitName();

      public CursorCoordinatesViewModel(IViewModelObservables viewModelObservables)
         : base(viewModelObservables, true)
      {
      }

      public void ShowCursorCoordinates(double x, double y, double z)
      {
         // The fallback applies when there is no measurement system or its format is null; then
         // 3.14159 rounds to two decimals, shown as 3.14.
         var format = this.DisplayedMeasurementSystem?.NumberFormat ?? CoordinateFormatTemplate;

         this.XForDisplay = x.ToString(format);
         this.YForDisplay = y.ToString(format);
         this.ZForDisplay = z.ToString(format);
         // Set only after all three strings are filled, so the visibility check never shows stale
         // or empty values. HideCursorCoordinates sets it back to false.
         this.areValidTerrainCoordinates = true;
      }

      /// <summary>The cursor left the terrain: the coordinates are hidden until it comes back.</summary>
      public void HideCursorCoordinates()
      {
         this.areValidTerrainCoordinates = false;
      }

      private string GetDisplayedLinearUnitName()
      {
         // Returning empty here avoids reading Value when no measurement system is set.
         if (!this.DisplayedMeasurementSystem.HasValue)
            return string.Empty;

         return MeasurementSystemHelper.Abbreviation(this.DisplayedMeasurementSystem.Value.LengthUnit);
      }
   }
}
