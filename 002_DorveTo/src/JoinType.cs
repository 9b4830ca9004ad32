/// <summary>
/// How the offset builder joins the offset edges at a convex corner: cut off at the miter limit, or
/// rounded within the arc tolerance.
/// </summary>
internal enum JoinType
{
    Miter,
    Round
}
