/// <summary>
/// Map view state: the last selection may be null, and latitude and longitude are set separately
/// but read back together as one Position.
/// </summary>
interface IMapViewState {
    System.Nullable<Vector32> GetLastSelection();
    void SetLatitude(double latitude);
    void SetLongitude(double longitude);
    DorveTo.Core.Engine.Domain.Navigation.Position GetPosition();
    void SetAutoCenter(bool autoCenter);
}
