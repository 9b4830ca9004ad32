/// <summary>
/// DeferChanges returns a handle whose disposal ends the deferral and publishes what it held.
/// </summary>
internal interface IObservableList {
    System.IObservable<System.Collections.Generic.IReadOnlyList<IPayloadReceiver>> ObserveChanges();
    System.IDisposable DeferChanges();
    bool IsDeferring();
    void Undo();
    void Redo();
    void Clear();
}
