/// <summary>
/// Sets a boolean asynchronously and exposes an observable stream of boolean values.
/// </summary>
internal interface IBooleanSignal {
    System.Threading.Tasks.Task SetAsync(bool value);
    System.IObservable<bool> Observe();
}
