/// <summary>
/// The result type of a background job that gives no value (BackgroundJob.Create with an action);
/// such a job's result is always null.
/// </summary>
internal sealed class NoResult
{
    private NoResult()
    {
    }
}
