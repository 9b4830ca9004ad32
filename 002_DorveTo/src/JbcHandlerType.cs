/// <summary>
/// Applies, removes and clears MarkerStyle results, and also exposes Stop and Reset.
/// </summary>
internal interface JbcHandlerType
{
    void ApplyResult(
        MarkerStyle style);
    void RemoveResult(
        MarkerStyle style);
    void ClearResults();
    void Stop();
    void Reset();
}
