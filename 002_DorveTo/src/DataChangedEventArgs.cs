using System;

/// <summary>
/// Event data of the window host's DataChanged event; its handlers read nothing from it beyond the sender.
/// </summary>
internal sealed class DataChangedEventArgs : EventArgs
{
}
