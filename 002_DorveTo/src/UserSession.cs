using System;
using System.Reactive.Subjects;

/// <summary>
/// Holds the id of the signed-in user and tells each change.
/// </summary>
internal sealed class UserSession : IUserSession, ISelectionSetter
{
    private readonly BehaviorSubject<Guid?> _activeId = new BehaviorSubject<Guid?>(null);

    IObservable<Guid?> IUserSession.ObserveActiveId() => _activeId;

    Guid? IUserSession.GetUserName() => _activeId.Value;

    void ISelectionSetter.SetSelectedId(Guid? id)
    {
        _activeId.OnNext(id);
    }
}
