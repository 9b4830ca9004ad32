/// <summary>
/// Exposes a LogCategory2 both as a current snapshot and as an observable stream of changes, so a
/// caller can read once and then subscribe.
/// </summary>
interface ICurrentValueSource {
    LogCategory2 GetCurrent();
    System.IObservable<LogCategory2> CurrentChanges();
}
