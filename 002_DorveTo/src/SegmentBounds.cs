/// <summary>
/// Start and end SegmentPoint of a segment, both stored by value.
/// </summary>
struct SegmentBounds {
    public SegmentPoint Start;
    public SegmentPoint End;
}
