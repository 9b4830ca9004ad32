/// <summary>
/// How an activity ended.
/// </summary>
internal enum AxisKind
{
    Success,
    Failure
}
