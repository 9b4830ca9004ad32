/// <summary>
/// An observable of change values, plus a Reset method.
/// </summary>
internal interface IObservableSource {
    System.IObservable<DorveTo.Core.Common.Toolkit.Observable.ObservableBoolean> GetChanges();
    void Reset();
}
