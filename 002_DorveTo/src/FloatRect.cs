/*
 * Stores a rectangle as four float edges, builds it from edges, corners or a location plus size,
 * and offers point tests, moving, value equality and culture-aware text.
 */
using System;
using System.Globalization;

/// <summary> A rectangle in float coordinates. </summary>
internal struct FloatRect : IEquatable<FloatRect>
{
    /// <summary> The left x coordinate. </summary>
    public float Left;
    /// <summary> The right x coordinate. </summary>
    public float Right;
    /// <summary> The top y coordinate. </summary>
    public float Top;
    /// <summary> The bottom y coordinate. </summary>
    public float Bottom;

    public FloatRect(Point22 leftTop, Point22 rightBottom)
    {
        this.Left = leftTop.X;
        this.Top = leftTop.Y;
        this.Right = rightBottom.X;
        this.Bottom = rightBottom.Y;
    }

    public FloatRect(float left, float top, float right, float bottom)
    {
        this.Left = left;
        this.Top = top;
        this.Right = right;
        this.Bottom = bottom;
    }

    /// <summary>
    /// Read once when the type is first used, so later culture changes don't reach ToString.
    /// </summary>
    private static string listSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;

    /// <summary>
    /// Takes top before left, unlike the constructor: FromEdges(1, 2, 5, 6) gives Left 2, Top 1.
    /// </summary>
    public static FloatRect FromEdges(float top, float left, float right, float bottom) => new FloatRect(left, top, right, bottom);

    public static FloatRect FromLocationSize(float x, float y, float width, float height) => new FloatRect(x, y, x + width, y + height);

    /// <summary>
    /// The second point is read as width and height: location (1,2) and size (3,4) give Right 4,
    /// Bottom 6.
    /// </summary>
    public static FloatRect FromPoints(Point22 location, Point22 size) => FromLocationSize(location.X, location.Y, size.X, size.Y);

    /// <summary>
    /// The absolute value keeps the width positive even when Left exceeds Right.
    /// </summary>
    public float Width => (float)Math.Abs(Right - Left);

    public float Height => (float)Math.Abs(Bottom - Top);

    public bool Contains(Point22 point) => Contains(point, true);

    /// <summary>
    /// Edges may be in either order: comparing inclusive with Left &lt;= Right picks the test pair.
    /// Example: Left 5, Right 1, inclusive, X 3 gives X &gt; 5 false and X &gt;= 1 true, so inside.
    /// </summary>
    public bool Contains(Point22 point, bool inclusive) => 
        (inclusive == Left <= Right ? !(point.X >= Left == point.X > Right) : !(point.X > Left == point.X >= Right))
        & (inclusive == Top <= Bottom ? !(point.Y >= Top == point.Y > Bottom) : !(point.Y > Top == point.Y >= Bottom));

    public FloatRect Translate(Point22 offset) => new FloatRect(Left + offset.X, Top + offset.Y, Right + offset.X, Bottom + offset.Y);

    /// <summary>
    /// Changes this value in place, unlike Translate, so calling it on a copy leaves the original
    /// unmoved.
    /// </summary>
    public void Shift(Point22 offset)
    {
        Left += offset.X;
        Right += offset.X;
        Top += offset.Y;
        Bottom += offset.Y;
    }

    /// <summary>
    /// Exact float comparison, so a NaN edge makes a rectangle unequal to itself.
    /// </summary>
    public static bool operator ==(FloatRect a, FloatRect b) => a.Bottom == b.Bottom && a.Top == b.Top && a.Left == b.Left && a.Right == b.Right;

    public static bool operator !=(FloatRect a, FloatRect b) => !(a == b);

    public bool Equals(FloatRect other) => this == other;

    public override bool Equals(object obj) => obj is FloatRect other && this.Equals(other);

    public override int GetHashCode()
    {
        var hash = Left.GetHashCode();
        hash = (hash * 397) ^ Right.GetHashCode();
        hash = (hash * 397) ^ Top.GetHashCode();
        hash = (hash * 397) ^ Bottom.GetHashCode();
        return hash;
    }

    public override string ToString() => string.Format("{0}{4} {1}{4} {2}{4} {3}", Left, Top, Right, Bottom, listSeparator);
}
