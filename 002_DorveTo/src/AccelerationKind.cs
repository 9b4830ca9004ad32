/// <summary>
/// How a pixel format that FontMatcher looks at is drawn: by the graphics card, by the generic
/// driver with acceleration, or by the generic driver in software.
/// </summary>
internal enum AccelerationKind
{
    Hardware,
    Generic,
    Software
}
