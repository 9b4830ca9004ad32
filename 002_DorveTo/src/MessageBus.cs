using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using DorveTo.Core.Common.Toolkit.Observable;

/// <summary>
/// The drawing settings of the signed-in user (SyncedValueStore's message-bus store): each key is
/// kept in the settings store under the active user's id, so every user has settings of their own
/// and no one signed in has the plain keys.
/// </summary>
internal sealed class MessageBus : IMessageBus
{
    private readonly ISettingsStore2 store;

    private readonly Subject<ObservableBoolean> userChanges = new Subject<ObservableBoolean>();

    private Guid? activeId;

    public MessageBus(ISettingsStore2 store)
    {
        this.store = store;
    }

    /// <summary>
    /// Tells each switch of the active user.
    /// </summary>
    public IObservable<ObservableBoolean> StateChanges() => userChanges;

    /// <summary>
    /// Changes made to the store from outside this program: the settings store is this program's
    /// own file, so none come.
    /// </summary>
    public IObservable<ObservableBoolean> Updates() => Observable.Never<ObservableBoolean>();

    public void SetActiveId(Guid? id)
    {
        activeId = id;
        userChanges.OnNext(true);
    }

    public bool TryGetValue(string key, out string value)
    {
        string storeKey = GetStoreKey(key);
        value = store.Contains(storeKey) ? store.GetValue(storeKey) : null;
        return value != null;
    }

    public void SetValue(string key, string value) => store.SetValue(GetStoreKey(key), value);

    private string GetStoreKey(string key) => activeId.HasValue ? activeId.Value.ToString("N") + "/" + key : key;
}
