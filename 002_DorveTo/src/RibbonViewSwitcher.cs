/*
 * Runs four commands, each placing a fresh ribbon view of one kind into the main view. The main
 * view comes from its factory on first use and is cached, so every command targets the same
 * instance. Each command calls its ribbon factory again on every run.
 */
using System;
using System.Threading.Tasks;
using PostSharp.Patterns.Threading;
using DorveTo.Core.WPF.View.Ribbon;
using DorveTo.Vs.WPF.View.Ribbon;

internal sealed class RibbonViewSwitcher : IAsyncCommandSet
{
    private readonly Func<IMainView> mainViewFactory;
    private readonly Func<ValleyRibbonView> valleyRibbonViewFactory;
    private readonly Func<RidgeRibbonView> ridgeRibbonViewFactory;
    private readonly Func<MountainRibbonView> mountainRibbonViewFactory;
    private readonly Func<PeakRibbonView> peakRibbonViewFactory;
    /// <summary>
    /// Stays null until the first command asks for it.
    /// </summary>
    private IMainView mainView;

    public RibbonViewSwitcher(
        Func<ValleyRibbonView> valleyRibbonViewFactory,
        Func<RidgeRibbonView> ridgeRibbonViewFactory,
        Func<MountainRibbonView> mountainRibbonViewFactory,
        Func<PeakRibbonView> peakRibbonViewFactory,
        Func<IMainView> mainViewFactory)
    {
        this.valleyRibbonViewFactory = valleyRibbonViewFactory;
        this.ridgeRibbonViewFactory = ridgeRibbonViewFactory;
        this.mountainRibbonViewFactory = mountainRibbonViewFactory;
        this.peakRibbonViewFactory = peakRibbonViewFactory;
        this.mainViewFactory = mainViewFactory;
    }

    private IMainView GetMainView()
    {
        // The factory runs only when the field is still null, so later calls return the cached
        // view.
        return mainView ?? (mainView = mainViewFactory());
    }

    /// <summary>
    /// PostSharp's Dispatched attribute runs the body on the UI dispatcher thread, where view
    /// changes are made.
    /// </summary>
    [Dispatched]
    Task IAsyncCommandSet.RunFirstCommand()
    {
        GetMainView().SetAppProfileRibbonView(valleyRibbonViewFactory());
        // The swap finishes before this line runs, so an already completed task is returned.
        return Task.CompletedTask;
    }

    [Dispatched]
    Task IAsyncCommandSet.RunSecondCommand()
    {
        GetMainView().SetAppProfileRibbonView(ridgeRibbonViewFactory());
        return Task.CompletedTask;
    }

    [Dispatched]
    Task IAsyncCommandSet.RunThirdCommand()
    {
        GetMainView().SetAppProfileRibbonView(mountainRibbonViewFactory());
        return Task.CompletedTask;
    }

    [Dispatched]
    Task IAsyncCommandSet.RunFourthCommand()
    {
        GetMainView().SetAppProfileRibbonView(peakRibbonViewFactory());
        return Task.CompletedTask;
    }
}
