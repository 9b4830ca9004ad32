/// <summary>
/// Exposes readiness as a parameterless bool query.
/// </summary>
internal interface IReadyState
{
    bool IsReady();
}
