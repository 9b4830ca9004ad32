/// <summary>
/// Streams tile and loading status, with async controls to start, stop, refresh, clear and reset
/// loading.
/// </summary>
internal interface SurfaceFeatureService
{
    System.IObservable<bool> ObserveTileStatus();
    System.IObservable<bool> ObserveLoading();
    System.Threading.Tasks.Task StartLoadAsync();
    System.Threading.Tasks.Task StopLoadAsync();
    System.Threading.Tasks.Task RefreshAsync();
    System.Threading.Tasks.Task ClearAsync();
    System.Threading.Tasks.Task ResetAsync();
}
