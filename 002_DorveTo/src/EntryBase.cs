/// <summary>
/// A usage event that the event store opened; the store sets its values and completes it.
/// </summary>
internal abstract class EntryBase
{
}
