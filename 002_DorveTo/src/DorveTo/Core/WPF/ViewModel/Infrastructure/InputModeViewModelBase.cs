using DorveTo.Core.WPF.ViewModel.Contract;

namespace DorveTo.Core.WPF.ViewModel.Infrastructure
{
  abstract class InputModeViewModelBase : ViewModelBase
  {
    /// <summary>
    /// Holds the input mode keeper this base tracks; nothing in this class assigns or reads it.
    /// </summary>
    private IViewModelInputModeKeeper _viewModelInputModeKeeper;
  }

}
