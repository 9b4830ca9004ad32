/// <summary>
/// Publishes readiness as a stream of booleans.
/// </summary>
interface IReadinessSource {
    System.IObservable<bool> IsReadyChanges();
}
