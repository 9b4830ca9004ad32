/// <summary>
/// Opens given paths, or reloads (optionally forced), within a context and render session, yielding
/// an OpenResult.
/// </summary>
internal interface IProjectService3 {
    System.Threading.Tasks.Task<OpenResult> OpenAsync(ActionContext context, System.Collections.Generic.IEnumerable<string> paths, RenderSession session);
    System.Threading.Tasks.Task<OpenResult> ReloadAsync(ActionContext context, RenderSession session, bool force);
}
