/*
 * Holds the display state of a 3D viewport (cursor, debug text, watermark and compass) for data
 * binding, and passes centre and rotation requests on to the injected flight commands service.
 */
using System.Windows.Input;
using PostSharp.Patterns.Model;

namespace DorveTo.Core.WPF.ViewModel
{
    /// <summary>
    /// PostSharp's attribute raises PropertyChanged when these properties change, so bound views
    /// update without hand-written setters.
    /// </summary>
    [NotifyPropertyChanged]
    public class Viewport3DViewModel
    {
        public ViewportTooltipViewModel ViewportTooltipViewModel { get; }

        private readonly IFlightCommands _navigationService;

        private double _rotation;

        private bool _isEnabled = true;

        private bool _isVisible = true;

        private async void OnCenterProjectionRequested()
        {
            await _navigationService.Activate();
        }

        /// <summary>
        /// Wraps the degree value in an Angle before setting it as the focus target; being async
        /// void, it hands callers no task to await.
        /// </summary>
        private async void OnRotationRequested(double rotation)
        {
            await _navigationService.SetFocusTarget(Angle.FromDegrees(rotation));
        }

        public Cursor ActiveCursor { get; set; }

        public string DebugText { get; set; }

        public bool IsWatermarkVisible { get; set; }

        /// <summary>The compass over the viewport is shown while this is true.</summary>
        public bool IsCompassVisible { get; set; }

        /// <summary>The camera heading the compass is turned to.</summary>
        public double CompassAngleDegrees { get; set; }

        public Viewport3DViewModel(IFlightCommands navigationService, ViewportTooltipViewModel viewportTooltipViewModel)
        {
            ViewportTooltipViewModel = viewportTooltipViewModel;
            _navigationService = navigationService;
        }
    }
}
