/// <summary>
/// Two observables: a busy flag, and pairs of strings per change.
/// </summary>
internal interface IChangeStream {
    System.IObservable<bool> ObserveBusy();
    System.IObservable<System.ValueTuple<string, string>> ObserveChanges();
}
