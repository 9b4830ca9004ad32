/// <summary>
/// The contract that ServiceRegistrations maps to WorkspaceState. Nothing in this source takes it
/// or calls anything of it, so it holds no members.
/// </summary>
internal interface IWorkspaceState
{
}
