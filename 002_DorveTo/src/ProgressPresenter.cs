using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using PostSharp.Aspects;
using PostSharp.Patterns.Threading;

using DorveTo.Core.WPF.View.View.Progress;
using DorveTo.Core.WPF.ViewModel.Progress;

/// <summary>
/// Makes a live progress window accessible to the rest of the system.
/// 
/// Class provides execution thread safety with a serialising dispatcher object.
/// 
/// Only one multi-progress control should be active at any time.
/// </summary>
internal sealed class ProgressPresenter : IEntryStore2
{
    private readonly IDialogService2 _dialogService;
    private MultiProgressViewModel? _viewModel;

    /// <summary>
    /// Initialise wrapper around WPF live progress window component.
    /// </summary>
    /// <param name="aDialogService">service to display live progress window</param>
    public ProgressPresenter(IDialogService2 aDialogService)
    {
        _dialogService = aDialogService;
    }

    /// <summary>
    /// Start an progress window.
    /// 
    /// Implementing subroutine completes when window displays.
    /// </summary>
    /// 
    /// <param name="aCaption">Window caption.</param>
    /// <param name="aItemCaptions">Sub-item captions.</param>
    /// <param name="aIsCancellable">Window can be cancelled.</param>
    [Dispatched]
    Task IEntryStore2.SaveEntriesAsync(string aCaption, IDictionary<int, ItemDescriptor> aItemCaptions, bool aIsCancellable)
    {
        // Only one window at a time: a second call before ResetAsync throws rather than replacing
        // the view model the open window is bound to.
        if (_viewModel != null) throw new InvalidOperationException("Progress service already exists.");

        var theViewModels = new Dictionary<int, MultiProgressItemViewModel>();
        // The dictionary is keyed by each descriptor's own Key, not the outer key of
        // aItemCaptions; a duplicate descriptor Key throws ArgumentException before any window
        // state is kept.
        foreach (var theItemCaption in aItemCaptions) theViewModels.Add(theItemCaption.Value.Key, new MultiProgressItemViewModel(theItemCaption.Value.GetTitle(), 0.0));
        _viewModel = new MultiProgressViewModel(aCaption, theViewModels, aIsCancellable);

        // Don't wait for window to be displayed.
        SynchronizationContext.Current!.Post(_ => _dialogService.ShowDialog<MultiProgressView>(_viewModel.Caption, _viewModel), null);

        // Completes at once, before the posted call has shown the window.
        return Task.CompletedTask;
    }

    /// <summary>
    /// Set progress for an item.
    /// 
    /// Must be called after Start.
    /// </summary>
    /// 
    /// <param name="aItemKey">Item to set.</param>
    /// <param name="aProgress">Progress value 0.0..1.0</param>
    /// <param name="aMessage">Progress message.</param>
    /// <returns>Window has been cancelled</returns>
    [Dispatched]
    Task<bool> IEntryStore2.CheckValueAsync(int aItemKey, double aProgress, string? aMessage)
    {
        if (_viewModel == null) throw new InvalidOperationException("Progress service doesn't exist.");

        // An unknown item key throws KeyNotFoundException, so only keys registered when the window
        // was started may be used.
        var theItemViewModel = _viewModel.ItemViewModels[aItemKey];
        theItemViewModel.Progress = aProgress;
        theItemViewModel.Message = aMessage;
        // Cancellation is read as DialogResult being exactly false; null means the window is still
        // open and true is not a cancel.
        return Task.FromResult(_viewModel.DialogResult == false);
    }

    /// <summary>
    /// Set progress for all items.
    /// 
    /// Must be called after Start.
    /// 
    /// for each entry in dictionary, key is progress item key and value is tuple:
    /// - Item1 is progress value 0.0..1.0 or null.
    /// - Item2 is message or null.
    /// </summary>
    /// 
    /// <returns>Window has been cancelled</returns>
    /// <param name="aValue"></param>
    [Dispatched]
    Task<bool> IEntryStore2.CheckValueAsync(IDictionary<int, Tuple<double?, string>> aValue)
    {
        if (_viewModel == null) throw new InvalidOperationException("Progress service doesn't exist.");
        
        foreach (var theEntry in aValue)
        {
            var theItemViewModel = _viewModel.ItemViewModels[theEntry.Key];
            var theProgress = theEntry.Value.Item1;
            // A null progress keeps the item's previous value, but a null message still overwrites
            // the old one.
            if (theProgress != null) theItemViewModel.Progress = theProgress.Value;
            theItemViewModel.Message = theEntry.Value.Item2;
        }

        return Task.FromResult(_viewModel.DialogResult == false);
    }

    /// <summary>
    /// Stop service and complete.
    /// </summary>
    /// 
    /// <returns>awaitable task</returns>
    [Dispatched]
    Task IEntryStore2.ResetAsync()
    {
        if (_viewModel == null) throw new InvalidOperationException("Progress service doesn't exist.");

        // Finished tells the bound window the work is over; the field is cleared afterwards so a
        // new window can be started.
        _viewModel.Finished = true;
        _viewModel = null;
        return Task.CompletedTask;
    }
}
