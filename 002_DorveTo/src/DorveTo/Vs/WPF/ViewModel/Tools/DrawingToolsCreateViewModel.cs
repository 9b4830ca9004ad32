using System.Windows.Input;
using PostSharp.Patterns.Model;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Vs.WPF.ViewModel.Tools
{
    using InputMode = DorveTo.Core.Common.Domain.Input.InputMode;

    /// <summary>
    /// The ribbon's tools that create items by drawing on the terrain: each command starts its input
    /// mode (the input handler factory makes the tool), while the project can be edited.
    /// </summary>
    [NotifyPropertyChanged]
    internal class DrawingToolsCreateViewModel : InputModeViewModelBase
    {
        public DrawingToolsCreateViewModel(IViewModelObservables viewModelObservables, IViewModelInputModeKeeper viewModelInputModeKeeper)
            : base(viewModelObservables, viewModelInputModeKeeper, true)
        {
        }

        public ICommand DrawPointCommand => StartCommand(InputMode.PointDrawing);

        public ICommand DrawSurfaceCommand => StartCommand(InputMode.SurfaceDrawing);

        public ICommand DrawWaterCommand => StartCommand(InputMode.WaterDrawing);

        public ICommand DrawOffsetLineCommand => StartCommand(InputMode.OffsetLine);

        public ICommand DrawProfileLineCommand => StartCommand(InputMode.ProfileLineDrawing);

        public ICommand ExtractLevelCommand => StartCommand(InputMode.ExtractLevel);

        public ICommand ExtractCutFillAreaCommand => StartCommand(InputMode.ExtractCutFillArea);

        private ICommand StartCommand(InputMode inputMode)
        {
            return new RelayCommand(() => ActiveInputMode = inputMode, () => IsEnabled);
        }
    }
}
