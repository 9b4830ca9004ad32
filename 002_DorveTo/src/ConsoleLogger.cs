/*
 * Implements each string setter by writing the given message as one line to the console.
 */
using System;

sealed class ConsoleLogger : IStringSetter
{
    public void SetTitle(string message) => Console.WriteLine(message);
    public void SetLabel(string message) => Console.WriteLine(message);
    public void SetComment(string message) => Console.WriteLine(message);
    public void SetCaption(string message) => Console.WriteLine(message);
}
