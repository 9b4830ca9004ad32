/*
 * Asynchronous text reading by line, chunk or to the end, plus flush and close.
 */
using System.Threading.Tasks;

internal interface ITextStream
{
    Task<string> ReadTextAsync();
    Task FlushAsync();
    Task CloseAsync();
    Task<string> ReadLineAsync();
    Task<string> ReadToEndAsync();
}
