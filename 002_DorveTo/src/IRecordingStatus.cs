/// <summary>
/// Exposes a single observable stream of bool values through ObserveFlag.
/// </summary>
internal interface IRecordingStatus
{
    System.IObservable<bool> ObserveFlag();
}
