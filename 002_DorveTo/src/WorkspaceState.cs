/// <summary>
/// What ServiceRegistrations maps IWorkspaceState to. Nothing in this source takes it or calls
/// anything of it, and nothing shows what it keeps, so it holds nothing.
/// </summary>
internal sealed class WorkspaceState : IWorkspaceState
{
}
