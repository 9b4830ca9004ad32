/// <summary>
/// Connect returns a handle whose disposal ends the connection.
/// </summary>
internal interface IObservableList {
    System.IObservable<System.Collections.Generic.IReadOnlyList<IPayloadReceiver>> ObserveItems();
    System.IDisposable Connect();
    bool IsConnected();
    void Start();
    void Stop();
    void Clear();
}
