/*
 * Builds the two relay commands that the constructor assigns, each wrapping one parameterless
 * handler method of the class.
 */
using System.Windows.Input;

namespace DorveTo.Core.WPF.ViewModel.Backstage;

internal partial class GraphicsSettingsViewModel
{
    #region Command Initializers
    private ICommand CreateCopyGraphicsCardNameCommand() => new RelayCommand(OnCopyGraphicsCardNameCommand);

    private ICommand CreateOpenGraphicsCardSupportPageCommand() => new RelayCommand(OnOpenGraphicsCardSupportPageCommand);
    #endregion
}
