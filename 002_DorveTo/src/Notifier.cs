using System.Threading.Tasks;

/// <summary>
/// Tells the input settings that the offset line's height is being set.
/// </summary>
internal interface Notifier
{
    Task NotifyAsync();
}
