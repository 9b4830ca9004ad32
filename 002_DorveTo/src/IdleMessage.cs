/// <summary>
/// One height-grid frame of the terrain as the renderer holds it: its extent, whether it is hidden,
/// and the ray and height look-ups on its samples.
/// </summary>
internal interface IdleMessage
{
    bool IsHidden();

    Envelope GetEnvelope();

    /// <summary>
    /// Returns null when the ray does not hit the frame's surface.
    /// </summary>
    Vector32? Intersect(Measurement2 ray);

    /// <summary>
    /// Returns null when the frame has no height at the point.
    /// </summary>
    double? GetHeightAt(Point2D point);
}
