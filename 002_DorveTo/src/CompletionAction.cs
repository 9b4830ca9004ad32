/*
 * Implements a command runner whose execution does nothing and returns an already completed task.
 */
using System.Threading.Tasks;

internal sealed class CompletionAction : ICommandRunner
{
	/**************************************************************************************************************/
	public Task ExecuteAsync(ActionContext context)
	{
		return Task.FromResult(0);
	}
}
