/*
 * Holds the backing value of the selected slider position.
 */
namespace DorveTo.Core.WPF.ViewModel.Backstage;

internal partial class GraphicsSettingsViewModel
{
    private int _selectedGraphicsSettingSliderValue;
}
