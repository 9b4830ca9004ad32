using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

/// <summary>
/// The geometry-snapping switch: the drawing tools read and flip it through IDirtyState, the input
/// settings set and watch it through IBooleanSignal. Off at start; watchers get the current value
/// at once and then each change.
/// </summary>
internal sealed class DirtyStateTracker : IDirtyState, IBooleanSignal
{
    private readonly BehaviorSubject<bool> state = new BehaviorSubject<bool>(false);

    public bool IsSnappingEnabled()
    {
        return state.Value;
    }

    public void SetSnappingEnabled(bool enabled)
    {
        state.OnNext(enabled);
    }

    Task IBooleanSignal.SetAsync(bool value)
    {
        SetSnappingEnabled(value);
        return Task.CompletedTask;
    }

    IObservable<bool> IBooleanSignal.Observe()
    {
        return state.DistinctUntilChanged();
    }
}
