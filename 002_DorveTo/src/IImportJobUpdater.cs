/// <summary>
/// Updates import jobs addressed by an integer id. It covers text fields, a weight, and a
/// preprocess state, which has a matching clear call.
/// </summary>
interface IImportJobUpdater {
    void SetLabel(int jobId, string label);
    void SetTitle(int jobId, string title);
    void SetDisplayName(int jobId, string name, string description);
    void SetWeight(int jobId, double weight);
    /// <summary>
    /// Takes a map from each ImportPreprocessState to a message, together with the current state, a
    /// message and details.
    /// </summary>
    void SetPreprocessState(int jobId, System.Collections.Generic.IDictionary<DorveTo.Core.Common.Domain.ImportPreprocess.ImportPreprocessState, string> messages, string message, DorveTo.Core.Common.Domain.ImportPreprocess.ImportPreprocessState state, string details);
    void ClearPreprocessState(int jobId);
}
