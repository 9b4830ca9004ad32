/*
 * Reduces each value from the source to a bool through a fresh ActivatableBase, ORs it with the
 * gate's busy signal, and caches the latest result for IsDirty while also pushing it to the flag
 * setter.
 */
using System;
using System.Reactive.Linq;

internal sealed class ActivityMonitor : IDirtyCheck
{
    private readonly IFlagSetter3 flagSetter;
    private bool isDirty;

    public ActivityMonitor(ICurrentValueSource source, IExecutionGate gate, IFlagSetter3 flagSetter)
    {
        this.flagSetter = flagSetter;
        IObservable<bool> hasChanges = source.CurrentChanges().Select(HasActiveChanges);
        IObservable<bool> isBusy = gate.ObserveIsBusy();
        // CombineLatest emits only after both streams have produced a value, so until then isDirty
        // stays false and SetFlag is not called.
        hasChanges.CombineLatest(isBusy, (changed, busy) => changed | busy).Subscribe(OnStateChanged);
    }

    bool IDirtyCheck.IsDirty()
    {
        return isDirty;
    }

    private static bool HasActiveChanges(LogCategory2 value)
    {
        ActivatableBase activatable = new ActivatableBase();
        activatable.Dispatch(value);
        return activatable.GetActive();
    }

    private void OnStateChanged(bool value)
    {
        isDirty = value;
        flagSetter.SetFlag(value);
    }
}
