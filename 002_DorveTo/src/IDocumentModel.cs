/// <summary>
/// Coordinate-system document model with bounds, elevation limits and validation.
/// </summary>
internal interface IDocumentModel {
    System.IObservable<DorveTo.Core.Common.Toolkit.Observable.ObservableBoolean> ObserveLoaded();
    System.IObservable<bool> ObserveDirty();
    DorveTo.Core.Common.Domain.CoordinateSystem.CompoundCoordinateSystem GetCoordinateSystem();
    System.IObservable<DorveTo.Core.Common.Domain.CoordinateSystem.CompoundCoordinateSystem> ObserveCoordinateSystem();
    DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisX GetAxisX();
    DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisY GetAxisY();
    /// <summary>
    /// When this is false, the elevation ceiling and floor may not be meaningful.
    /// </summary>
    bool HasElevation();
    double GetMinX();
    double GetMinY();
    double GetElevationCeiling();
    double ElevationFloor();
    Envelope GetOptions();
    /// <summary>
    /// Tolerance is expressed in metres, whatever the axis units of the coordinate system.
    /// </summary>
    double ToleranceMeters();
    /// <summary>
    /// Overloads check either 2D points or 3D points against the model.
    /// </summary>
    bool Contains(Point2D[] points);
    bool Contains(Vector32[] points);
    bool IsValidName(string name);
    bool IsValidPath(string path);
}
