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

    public bool IsDirty()
    {
        return state.Value;
    }

    public void SetDirty(bool dirty)
    {
        state.OnNext(dirty);
    }

    Task IBooleanSignal.SetAsync(bool value)
    {
        SetDirty(value);
        return Task.CompletedTask;
    }

    IObservable<bool> IBooleanSignal.Observe()
    {
        return state.DistinctUntilChanged();
    }
}
