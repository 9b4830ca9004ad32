using DorveTo.Core.Common.Domain.Input;
using DorveTo.Core.WPF.ViewModel.Contract;

namespace DorveTo.Core.WPF.ViewModel.Infrastructure
{
  abstract class InputModeViewModelBase : ViewModelBase
  {
    /// <summary>
    /// Holds the input mode keeper this base tracks.
    /// </summary>
    private IViewModelInputModeKeeper _viewModelInputModeKeeper;

    protected InputModeViewModelBase(IViewModelObservables viewModelObservables, IViewModelInputModeKeeper viewModelInputModeKeeper,
      bool listensToObservablesAsFromConstruction)
      : base(viewModelObservables, listensToObservablesAsFromConstruction)
    {
      _viewModelInputModeKeeper = viewModelInputModeKeeper;
    }

    /// <summary>The input mode shared by all input mode view models, through the keeper.</summary>
    public InputMode ActiveInputMode
    {
      get => _viewModelInputModeKeeper.ActiveInputMode;
      set => _viewModelInputModeKeeper.ActiveInputMode = value;
    }
  }

}
