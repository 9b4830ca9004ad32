/// <summary>
/// Disposable raster of rows and columns. It can be sampled for a color or a byte value by double
/// coordinates or by a Point2D, and cut into SurveyGrid2 cells by bounds together with a level or a
/// column and row.
/// </summary>
interface IRasterGrid : System.IDisposable {
    /// <summary>
    /// Returns a nullable index, so callers must handle null.
    /// </summary>
    System.Nullable<int> GetOptionalIndex();
    int GetRowCount();
    int GetColumnCount();
    DorveTo.Core.Common.Toolkit.Color.Color GetColorAt(double x, double y);
    DorveTo.Core.Common.Toolkit.Color.Color GetColorAt(Point2D point);
    byte GetValueAt(double x, double y);
    byte GetValueAt(Point2D point);
    SurveyGrid2 GetCell(Rectangle2 bounds, int level);
    SurveyGrid2 GetCellAt(Rectangle2 bounds, int column, int row);
}
