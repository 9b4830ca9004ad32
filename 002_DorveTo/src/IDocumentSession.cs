/*
 * Opens and closes a document session and streams its open state and ProxySessionState errors.
 */
using System;
using System.Threading.Tasks;

internal interface IDocumentSession
{
    bool IsOpen();
    IObservable<bool> IsOpenChanges();
    IObservable<ProxySessionState> ErrorChanges();
    void Close();
    void Open(string path);
    Task OpenAsync();
}
