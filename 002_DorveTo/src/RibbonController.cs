/*
 * Drives a check object and the main view through two asynchronous callbacks. Initialization
 * unloads the 3D viewport when a main view is active and then begins the check. The signal
 * callback ends the check. Both collaborators are built from factories on first use and then
 * reused.
 */
using System;
using System.Threading.Tasks;
using PostSharp.Patterns.Threading;
using DorveTo.Core.WPF.View.Ribbon;

internal sealed class RibbonController : IAsyncSignal, IAsyncInitializer2
{
    private readonly Func<IAsyncCheck> _checkFactory;
    private readonly Func<IMainView> _mainViewFactory;
    private IAsyncCheck _check;
    private IMainView _mainView;

    public RibbonController(Func<IAsyncCheck> checkFactory, Func<IMainView> mainViewFactory)
    {
        _checkFactory = checkFactory;
        _mainViewFactory = mainViewFactory;
    }

    /// <summary>
    /// The factory runs only while the cached field is null, so Begin and End both reach the same
    /// instance.
    /// </summary>
    private IAsyncCheck GetCheck()
    {
        return _check ?? (_check = _checkFactory());
    }

    private IMainView GetMainView()
    {
        return _mainView ?? (_mainView = _mainViewFactory());
    }

    [Dispatched]
    Task IAsyncSignal.SignalAsync()
    {
        // If this runs before InitializeAsync, the check is created here and ended without ever
        // having begun.
        GetCheck().End();
        return Task.CompletedTask;
    }

    [Dispatched]
    async Task IAsyncInitializer2.InitializeAsync()
    {
        if (GetMainView().HasActiveMainView)
            await GetMainView().UnloadViewPort3D();

        GetCheck().Begin();
    }
}
