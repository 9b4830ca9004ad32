using System;

/// <summary>
/// A guard that one holder at a time enters; disposing what Enter returns leaves it.
/// </summary>
internal interface IGuardState
{
    IDisposable Enter();
}
