/*
 * Forwards toast notifications and clipboard-service text into two view models, each created by a
 * factory on first use and then cached. ToastPresenter replaces the latest notification on the
 * toast view model; TooltipPresenter turns each clipboard text call into a visible viewport
 * tooltip, and Clear hides it.
 */
using PostSharp.Patterns.Threading;
using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.ToastNotification;
using DorveTo.Core.WPF.ViewModel;

/// <summary>
/// Presents toast notifications through the toast view model. Toasts
/// notify the user of any issues that require their attention.
/// </summary>
internal sealed class ToastPresenter : IToastPresenter
{
    private readonly Func<ToastNotificationViewModel> _viewModelFactory;

    private ToastNotificationViewModel _viewModel;

    public ToastPresenter(Func<ToastNotificationViewModel> viewModelFactory)
    {
        _viewModelFactory = viewModelFactory;
    }

    private ToastNotificationViewModel GetViewModel()
    {
        // The factory runs only while no view model is cached, so later calls reuse the same
        // instance.
        return _viewModel ?? (_viewModel = _viewModelFactory());
    }

    /// <summary>
    /// The PostSharp attribute dispatches this call to the object's UI thread.
    /// </summary>
    [Dispatched]
    Task IToastPresenter.ShowToastAsync(
        ToastNotificationType toastType,
        string message)
    {
        GetViewModel().LatestNotification = new ToastNotificationDataModel(toastType, message);

        return Task.CompletedTask;
    }
}

/// <summary>
/// Presents tooltips through the viewport 3D view model.
/// </summary>
internal sealed class TooltipPresenter : IClipboardService
{
    private readonly Func<Viewport3DViewModel> _viewModelFactory;

    private Viewport3DViewModel _viewModel;

    public TooltipPresenter(Func<Viewport3DViewModel> viewModelFactory)
    {
        _viewModelFactory = viewModelFactory;
    }

    private Viewport3DViewModel GetViewModel()
    {
        return _viewModel ?? (_viewModel = _viewModelFactory());
    }

    void IClipboardService.SetText(string text, bool closeOnMouseInput)
    {
        // Wraps the single string in a one-by-one grid so both overloads share one display path.
        ShowTooltip(new string[,] { { text } }, closeOnMouseInput);
    }

    void IClipboardService.SetText(string[,] texts, bool closeOnMouseInput)
    {
        ShowTooltip(texts, closeOnMouseInput);
    }

    void IClipboardService.Clear()
    {
        GetViewModel().ViewportTooltipViewModel.IsVisible = false;
    }

    private void ShowTooltip(string[,] texts, bool closeOnMouseInput)
    {
        GetViewModel().ViewportTooltipViewModel.TooltipTexts = texts;
        GetViewModel().ViewportTooltipViewModel.CloseOnMouseInput = closeOnMouseInput;
        // The texts and the close flag are set before the tooltip is made visible.
        GetViewModel().ViewportTooltipViewModel.IsVisible = true;
    }
}
