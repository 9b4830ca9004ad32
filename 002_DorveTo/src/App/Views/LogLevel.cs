/*
 * Four log levels with no explicit values, so Error is 0 and Verbose is 3.
 */
namespace App.Views
{
    public enum LogLevel
    {
        Error,
        Warning,
        Info,
        Verbose
    }
}
