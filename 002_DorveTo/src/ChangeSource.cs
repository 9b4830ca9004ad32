/*
 * Pushes a true value to whoever is subscribed to GetStateChanges each time Flush runs through
 * IFlushable; subscribers that join later miss earlier flushes.
 */
using System;
using System.Reactive.Subjects;

internal sealed class ChangeSource : IStateSource, IFlushable
{
    private readonly Subject<Boolean> stateSubject = new Subject<Boolean>();
    private readonly IObservable<Boolean> stateChanges;

    public ChangeSource()
    {
        this.stateChanges = this.stateSubject;
    }

    public IObservable<Boolean> GetStateChanges()
    {
        return this.stateChanges;
    }

    void IFlushable.Flush()
    {
        this.stateSubject.OnNext(true);
    }
}
