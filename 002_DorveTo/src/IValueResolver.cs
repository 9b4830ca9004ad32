/// <summary>
/// Maps a point against an IVisibleElement to another point, or to null.
/// </summary>
interface IValueResolver {
    System.Nullable<Point2D> Resolve(IVisibleElement element, Point2D point);
}
