/*
 * Three message severities, where Info is 0 and Error is 2, the reverse of LogLevel's order.
 */
namespace App.Views
{
    enum MessageSeverity
    {
        Info,
        Warning,
        Error
    }
}
