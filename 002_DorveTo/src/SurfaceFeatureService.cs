/// <summary>
/// Streams the entity and group status of the survey, with async controls to triangulate (all or
/// within a boundary), clip, clear and rebuild the surfaces.
/// </summary>
internal interface SurfaceFeatureService
{
    System.IObservable<bool> ObserveTileStatus();
    System.IObservable<bool> ObserveGroupStatus();
    System.Threading.Tasks.Task StartLoadAsync();
    System.Threading.Tasks.Task TriangulateWithinBoundaryAsync();
    System.Threading.Tasks.Task RefreshAsync();
    System.Threading.Tasks.Task ClearAsync();
    System.Threading.Tasks.Task RebuildAsync();
}
