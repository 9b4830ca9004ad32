using System;
using System.Threading.Tasks;
using DorveTo.Core.Common.Domain.Storage;

/// <summary>
/// Forwards each browser call to the storage service; holds no state of its own, so results come
/// straight from that service.
/// </summary>
internal sealed class DropboxStorageAdapter : IDropboxBrowser
{
    private readonly IDropboxService3 dropboxService;

    public DropboxStorageAdapter(IDropboxService3 dropboxService)
    {
        this.dropboxService = dropboxService;
    }

    IObservable<string> IDropboxBrowser.__n10796cdfee36ab9219db20c1()
    {
        return dropboxService.__nc8fcbdfc2fc6c5ed11ad41f3();
    }

    IObservable<string> IDropboxBrowser.__nbfbd44e61d3b7277a810e5cb()
    {
        return dropboxService.__nbfbd44e61d3b7277a810e5cb();
    }

    /// <summary>
    /// Browser and service member names differ here, so each pairing must be kept as written when
    /// either interface changes.
    /// </summary>
    IObservable<DropboxDirectoryInfo> IDropboxBrowser.__n123e7d76cf1e622feea05055()
    {
        return dropboxService.__nf32ba7f28a0b8ff5cf8a46c2();
    }

    IObservable<DropboxDirectoryInfo> IDropboxBrowser.__n856cf551f378647c4a8894cd()
    {
        return dropboxService.__nbf7b7176fd4462ad284d2e71();
    }

    IObservable<DropboxDirectoryInfo> IDropboxBrowser.__n6c2cab78d8ca9de08391b372()
    {
        return dropboxService.__n6c2cab78d8ca9de08391b372();
    }

    IObservable<DropboxDirectoryInfo> IDropboxBrowser.__n1f11c5a01983f7c7e4a9f640()
    {
        return dropboxService.__n1f11c5a01983f7c7e4a9f640();
    }

    /// <summary>
    /// The service call runs synchronously and an already completed task is returned, so a failure
    /// throws to the caller rather than faulting the task.
    /// </summary>
    Task IDropboxBrowser.__nd006f3c286f6f8933c20011b(string label)
    {
        dropboxService.__n74ebacb39f12195654b7fbc2(label);
        return Task.CompletedTask;
    }

    Task IDropboxBrowser.__nd52db59215c65825ed594532(DropboxAccountType accountType, string value)
    {
        dropboxService.__nd52db59215c65825ed594532(accountType, value);
        return Task.CompletedTask;
    }
}
