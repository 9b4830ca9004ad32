using System.ComponentModel;
using DorveTo.Core.Common.Domain.Input;

namespace DorveTo.Core.WPF.ViewModel.Contract
{
    /// <summary>
    /// The one input mode that all drawing, measuring and editing view models share: setting it asks
    /// the input mode service, and a refused mode is rolled back.
    /// </summary>
    internal interface IViewModelInputModeKeeper : INotifyPropertyChanged
    {
        InputMode ActiveInputMode { get; set; }
    }
}
