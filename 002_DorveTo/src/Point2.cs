internal sealed class Point2 {
    readonly double _x;
    readonly double _y;

    public Point2(double x, double y) {
        _x = x;
        _y = y;
    }

    public double GetX() {
        return _x;
    }

    public double GetY() {
        return _y;
    }

    /// <summary>
    /// Handles null on either side so that == never throws.
    /// </summary>
    public static bool operator ==(Point2 first, Point2 second) {
        if (ReferenceEquals(first, second))
            return true;
        if (first is null)
            return false;
        return first.IsEqualTo(second);
    }

    public static bool operator !=(Point2 first, Point2 second) {
        return !(first == second);
    }

    public bool IsEqualTo(Point2 other) {
        if (other is null)
            return false;
        // Exact comparison with double.Equals, so NaN equals NaN and nearly equal values differ.
        if (_x.Equals(other._x))
            return _y.Equals(other._y);
        return false;
    }

    public override bool Equals(object value) {
        if (value == null)
            return false;
        if (!(value is Point2))
            return false;
        return IsEqualTo((Point2)value);
    }

    public override int GetHashCode() {
        return (_x.GetHashCode() * 397) ^ _y.GetHashCode();
    }
}
