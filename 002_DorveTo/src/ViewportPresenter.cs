/*
 * Bridges flight commands to a flight controller and a viewport service. Viewport mode reads and
 * writes go to the viewport service, and everything else goes to the flight controller. Activate,
 * SetFocusTarget and Cancel queue their work on SchedulerBridge, while the other commands call
 * straight through. Every command returns an already-completed task, so awaiting it does not wait
 * for the controller. Several commands first pass a resolved string to log.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Navigation;
using DorveTo.Core.Common.Domain.ViewportMode;


internal sealed class ViewportPresenter : IFlightCommands
{
  private readonly IFlightController flightController;
  private readonly IViewportService viewportService;
  private readonly IObservable<ViewportMode> viewportModes;

  public ViewportPresenter(IFlightController flightController, IViewportService viewportService)
  {
    this.flightController = flightController;
    this.viewportService  = viewportService;
    // StartWith gives each new subscriber default(ViewportMode) at once, before the service
    // reports any change.
    viewportModes         = viewportService.ViewportModeChanges().StartWith(default(ViewportMode));
  }


  IObservable<bool> IFlightCommands.ObserveActive() => flightController.ObserveReady();


  IObservable<ViewportMode> IFlightCommands.ObserveViewportMode() => viewportModes;


  Task IFlightCommands.SetViewportMode(ViewportMode mode)
  {
    log(StringResolver.ResolveString(-1973056327));

    viewportService.SetViewportMode(mode);

    return Task.CompletedTask;
  }


  Task IFlightCommands.Activate()
  {
    // The scheduled work points the target back to zero degrees.
    SchedulerBridge.ScheduleAsync(resetTarget);

    return Task.CompletedTask;
  }


  Task IFlightCommands.SetFocusTarget(Angle target)
  {
    SchedulerBridge.ScheduleAsync(() => flightController.SetTarget(target));

    return Task.CompletedTask;
  }


  Task IFlightCommands.Cancel()
  {
    log(StringResolver.ResolveString(-1973056357));

    SchedulerBridge.ScheduleAsync(flightController.Cancel);

    return Task.CompletedTask;
  }


  Task IFlightCommands.SetPattern(FlyPattern pattern)
  {
    log(StringResolver.ResolveString(-1973056419));

    flightController.SetPattern(pattern);

    return Task.CompletedTask;
  }


  Task IFlightCommands.Stop()
  {
    flightController.Stop();

    return Task.CompletedTask;
  }


  Task IFlightCommands.SetActive(bool value)
  {
    log(StringResolver.ResolveString(-1973056407));

    flightController.SetActive(value);

    return Task.CompletedTask;
  }


  private void resetTarget()
  {
    flightController.SetTarget(Angle.FromDegrees(0d));
  }


  private static void log(string message)
  {
    // Each call creates a new reader and passes the message as the only element of the argument
    // array.
    ResourceLoader.CreateReader().Write(ResourceLoader.GetResourceStream(), ",9e;E-ROj#", new object[] { message });
  }
}
