/// <summary>
/// Read-only snapshot of selection and view state. The current item and the zoom level are plain
/// values, and every other getter returns a nullable value.
/// </summary>
interface IItemSelectionState {
    System.Nullable<Vector32> GetSelectedItem();
    System.Nullable<Vector32> GetHoveredItem();
    Vector32 GetCurrentItem();
    System.Nullable<Vector32> GetPreviousItem();
    double GetZoomLevel();
    System.Nullable<Measurement2> GetOriginPoint();
    System.Nullable<Measurement2> GetTargetPoint();
    System.Nullable<Point2D> GetCursorPosition();
}
