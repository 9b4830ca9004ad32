/*
 * Runs a command asynchronously for the given ActionContext and returns its Task.
 */
using System.Threading.Tasks;

internal interface ICommandRunner
{
    Task ExecuteAsync(ActionContext context);
}
