using System.Windows.Media;
using DorveTo.Core.WPF.Common.Color;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Vs.WPF.ViewModel.TerrainLens
{
    internal partial class VsTerrainLensViewModel : ViewModelBase
    {
        /// <summary>
        /// Sends the auto update minimum elevation setting to the service.
        /// </summary>
        /// <param name="enableCustomMinimum">if set to <c>true</c> a custom minimum is used.</param>
        private async void SetAutoUpdateMinimumElevation(bool enableCustomMinimum)
        {
            // When the flag is false, nothing is sent and the method returns without effect.
            if (_mustPropagateAutoUpdateMinimumElevationToService)
            {
                // The scope stays active until the awaited call completes, so it covers any
                // property changes raised while the service applies the setting.
                using (NoPropertyChangedPropagationScope.Activate(_mustPropagateHeightMapMinMaxToService, this))
                {
                    // The service takes the opposite sense: a custom minimum (true) turns
                    // automatic minimum updating off (false), and false turns it on.
                    await _userTerrainLensService.SetInvertLighting(!enableCustomMinimum);
                }
            }
        }

        /// <summary>
        /// Sends the graticule color to the service.
        /// </summary>
        /// <param name="color">The color.</param>
        private async void SetGraticuleColor(Color color)
        {
            // Being async void, this returns to the caller at the first await; the caller cannot
            // await completion, and a failing service call is not reported back to it.
            if (_mustPropagateGraticuleColorToService)
            {
                // The WPF colour is converted by ToColor before sending, because the service call
                // takes the converted type rather than System.Windows.Media.Color.
                await _userTerrainLensService.SetNoDataColor(color.ToColor());
            }
        }

        /// <summary>
        /// Sends the graticule interval to the service.
        /// </summary>
        /// <param name="interval">The interval.</param>
        private async void SetGraticuleInterval(double interval)
        {
            // The interval is passed through unchanged; no range check is made here, so zero or
            // negative values reach the service as given.
            if (_mustPropagateGraticuleIntervalToService)
            {
                await _userTerrainLensService.SetBrightness(interval);
            }
        }
    }
}
