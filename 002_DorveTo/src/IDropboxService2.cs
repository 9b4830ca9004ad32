/*
 * Contract for Dropbox storage connections. Observables report connection state and async methods
 * connect and report errors. The error argument is nullable.
 */
using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Storage;

internal interface IDropboxService2
{
    IObservable<bool> ObserveConnected();
    IObservable<AvailableAndConnectedDropboxConnections> ObserveConnections();
    IObservable<bool> ObserveAuthorized();

    Task ConnectStorageToDorveTo();
    Task ConnectAsync(DropboxConnection connection);
    Task ReportErrorAsync(StorageType storageType, DropboxConnectionError? connectionError);
}
