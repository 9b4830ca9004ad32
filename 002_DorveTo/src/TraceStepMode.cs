/// <summary>
/// How PathTracer sizes its next step: at the base step, growing back to it after short steps,
/// halving after a miss, growing past it after the smallest step missed too, or done.
/// </summary>
internal enum TraceStepMode
{
    Steady,
    Recovering,
    Shrinking,
    Expanding,
    Finished
}
