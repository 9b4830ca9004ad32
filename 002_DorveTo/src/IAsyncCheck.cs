/*
 * Asynchronous yes/no check, with separate synchronous Begin and End calls.
 */
using System.Threading.Tasks;

internal interface IAsyncCheck
{
	Task<bool> CheckAsync();

	void Begin();

	void End();
}
