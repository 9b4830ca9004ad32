/*
 * Asynchronous operation with a start step and a completion attempt that yields a bool.
 */
using System.Threading.Tasks;

internal interface IAsyncOperation
{
    Task<bool> TryCompleteAsync();

    Task StartAsync();
}
