/*
 * Shows and hides cursor coordinates on a view model; PostSharp's [Dispatched] runs both interface
 * methods on the object's dispatcher thread.
 */
using System;
using PostSharp.Patterns.Threading;
using DorveTo.Core.WPF.ViewModel;

[DispatcherObject]
internal sealed class CursorCoordinatesDispatcher : IBoundsSetter
{
    private readonly Func<CursorCoordinatesViewModel> viewModelFactory;
    private CursorCoordinatesViewModel viewModel;

    public CursorCoordinatesDispatcher(Func<CursorCoordinatesViewModel> viewModelFactory)
    {
        this.viewModelFactory = viewModelFactory;
    }

    /// <summary>
    /// Built on first use, so the factory runs at most once per instance unless it returns null.
    /// </summary>
    private CursorCoordinatesViewModel ViewModel => viewModel ?? (viewModel = viewModelFactory());

    [Dispatched]
    void IBoundsSetter.SetBounds(double x, double y, double z)
    {
        ViewModel.ShowCursorCoordinates(x, y, z);
    }

    [Dispatched]
    void IBoundsSetter.ClearBounds()
    {
        ViewModel.HideCursorCoordinates();
    }
}
