using System;

/// <summary>
/// Marks the application busy for the life of each scope that Begin hands out (DialogService2 holds
/// one while a modal dialog is open).
/// </summary>
internal interface IBusyScope
{
    IDisposable Begin();
}
