/// <summary>
/// The outcome of a timed activity.
/// </summary>
internal enum AxisKind
{
    Success,
    Failure
}
