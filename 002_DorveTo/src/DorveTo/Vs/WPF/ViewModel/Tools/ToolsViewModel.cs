/*
 * Exposes commands and availability flags for a WPF view. The constructor subscriptions copy
 * values pushed by the clipboard state and the selection policy into bool properties, and the
 * NotifyPropertyChanged aspect raises change notifications for them. The commands forward to the
 * cut-copy-paste service's start, stop and pause calls and to the selection tools' flush.
 */
using System;
using System.Windows.Input;
using PostSharp.Patterns.Model;
using DorveTo.Core.WPF.ViewModel.Contract;
using DorveTo.Core.WPF.ViewModel.Infrastructure;

namespace DorveTo.Vs.WPF.ViewModel.Tools
{
  [NotifyPropertyChanged]
  internal class ToolsViewModel : InputModeViewModelBase
  {
    private readonly IAsyncControl _cutCopyPasteService;
    private readonly IFlushable3 _selectionToolsService;

    /// <summary>Pasting is allowed while the clipboard holds items; selecting within follows the selection.</summary>
    public ToolsViewModel(IViewModelObservables viewModelObservables, IViewModelInputModeKeeper viewModelInputModeKeeper,
      IAsyncControl cutCopyPasteService, IPageState clipboardState, IFlushable3 selectionToolsService, ISelectionPolicy selectionPolicy)
      : base(viewModelObservables, viewModelInputModeKeeper, true)
    {
      _cutCopyPasteService = cutCopyPasteService;
      _selectionToolsService = selectionToolsService;
      // Each pushed value overwrites AllowsPasting, so the flag follows the latest clipboard
      // state.
      clipboardState.HasPages().Subscribe(OnPasteAllowedChanged);
      selectionPolicy.AllowsSelectWithin.Subscribe(OnSelectWithinAllowedChanged);
    }

    /// <summary>
    /// Each read of a command property builds a new RelayCommand, so two reads never return the
    /// same instance.
    /// </summary>
    public ICommand FlushSelectionToolsCommand => new RelayCommand(FlushSelectionTools);

    /// <summary>
    /// CutCommand calls StartAsync, CopyCommand calls StopAsync and PasteCommand calls PauseAsync
    /// on the same service.
    /// </summary>
    public ICommand CutCommand => new RelayCommand(StartCutCopyPaste);

    public ICommand CopyCommand => new RelayCommand(StopCutCopyPaste);

    public ICommand PasteCommand => new RelayCommand(PauseCutCopyPaste);

    public bool AllowsSelectWithin { get; set; }
    public bool AllowsCopying { get; set; }
    public bool AllowsPasting { get; set; }


    private void OnSelectWithinAllowedChanged(bool allowed)
    {
      AllowsSelectWithin = allowed;
    }

    private void OnCopyAllowedChanged(bool allowed)
    {
      AllowsCopying = allowed;
    }

    private void OnPasteAllowedChanged(bool allowed)
    {
      AllowsPasting = allowed;
    }

    /// <summary>
    /// Execution returns to the command once the awaited call first yields, and the flush completes
    /// later.
    /// </summary>
    private async void FlushSelectionTools()
    {
      await _selectionToolsService.FlushAsync();
    }

    private async void StartCutCopyPaste()
    {
      await _cutCopyPasteService.StartAsync();
    }

    private async void StopCutCopyPaste()
    {
      await _cutCopyPasteService.StopAsync();
    }

    private async void PauseCutCopyPaste()
    {
      await _cutCopyPasteService.PauseAsync();
    }
  }
}
