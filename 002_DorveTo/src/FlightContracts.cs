/*
 * Declares the contracts for flight movement. IMovementRunner drives movement over a surface
 * through awaited callbacks. IFlightController is a synchronous controller that holds target,
 * path, pattern and playback flags, and publishes readiness and items as observables.
 * IFlightCommands is a command surface whose members all return Task or an observable. The aliases
 * bring ViewportMode, FlyPattern and Position in from the domain namespaces, so those short names
 * here refer to the domain types.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ViewportMode = DorveTo.Core.Common.Domain.ViewportMode.ViewportMode;
using FlyPattern = DorveTo.Core.Common.Domain.Navigation.FlyPattern;
using Position = DorveTo.Core.Engine.Domain.Navigation.Position;

internal interface IMovementRunner
{
    /// <summary>
    /// Both callbacks return Task, so an implementation can await the caller's handling of each
    /// move and each progress report before it goes on.
    /// </summary>
    Task RunMovementAsync(Surface2 surface, double speed, Func<Vector32, Task> onMove, Func<double, Task> onProgress);
}

internal interface IFlightController
{
    IObservable<bool> ObserveReady();

    IObservable<Quaternion> ObserveItems();

    Angle GetCurrentTarget();

    Angle GetSelectedTarget();

    void SetTarget(Angle target);

    void Cancel();

    void AddWaypoint(Vector32 waypoint);

    void AddItem(Quaternion item);

    void SetOptions(Envelope options);

    Position GetPosition();

    Direction3D GetStartPoint();

    Direction3D GetEndPoint();

    Direction3D GetCenterPoint();

    Angle GetHeading();

    Quaternion ToRotation(Direction3D direction);

    void SetActive(bool active);

    bool IsRunning();

    void SetPaused(bool paused);

    void SetPattern(FlyPattern pattern);

    void SetPath(IReadOnlyList<Position> positions, int startIndex, bool closed, double speed);

    void Stop();

    void SetLoop(bool loop);

    void SetReverse(bool reverse);

    void SetSmoothing(bool smoothing);

    void SetSpeed(double speed);

    void Restart();
}

/// <summary>
/// Unlike the two internal interfaces above, this one is public, so changing a signature here
/// affects callers outside the assembly.
/// </summary>
public interface IFlightCommands
{
    IObservable<bool> ObserveActive();

    IObservable<ViewportMode> ObserveViewportMode();

    Task SetViewportMode(ViewportMode mode);

    Task Activate();

    Task SetFocusTarget(Angle target);

    Task Cancel();

    Task SetPattern(FlyPattern pattern);

    Task Stop();

    Task SetActive(bool active);
}
