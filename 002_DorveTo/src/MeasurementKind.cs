/// <summary>
/// What a measurement item measures.
/// </summary>
internal enum MeasurementKind
{
    Distance,
    Height,
    Slope
}
