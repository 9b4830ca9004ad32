using System;

/// <summary>
/// The id of the signed-in user, under which the settings and project locks are kept; null when
/// no one is signed in.
/// </summary>
internal interface IUserSession
{
    IObservable<Guid?> ObserveActiveId();
    Guid? GetUserName();
}
