/// <summary>
/// Exposes a document's coordinate system, axes, extent, elevation limits and tolerance through
/// getters, with observables that publish changes, extent presence and coordinate system
/// replacement.
/// </summary>
internal interface IDocumentModel {
    System.IObservable<DorveTo.Core.Common.Toolkit.Observable.ObservableBoolean> ForChanged();
    System.IObservable<bool> ForHasExtent();
    DorveTo.Core.Common.Domain.CoordinateSystem.CompoundCoordinateSystem GetCoordinateSystem();
    System.IObservable<DorveTo.Core.Common.Domain.CoordinateSystem.CompoundCoordinateSystem> ForCoordinateSystemChanged();
    DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisX GetAxisX();
    DorveTo.Core.Common.Domain.CoordinateSystem.CoordinateSystemAxisY GetAxisY();
    bool HasExtent();
    double GetMaximumExtent();
    double GetMinY();
    double ElevationCeiling();
    double ElevationFloor();
    Envelope GetOptions();
    double ToleranceMeters();
    /// <summary>
    /// Boolean checks on whether given points, elevation names or raster paths can be included in
    /// the document.
    /// </summary>
    bool CanInclude(Point2D[] points);
    bool CanInclude(Vector32[] points);
    bool CanIncludeElevation(string name);
    bool CanIncludeRaster(string path);
}
