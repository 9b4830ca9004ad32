/*
 * Runs a command with a string argument asynchronously, plus Reset and an asynchronous check of a
 * value.
 */
using System.Threading.Tasks;

internal interface IAsyncCommands3
{
	Task RunAsync(string command, string argument);

	void Reset();

	Task<bool> CheckAsync(double value, string argument);
}
