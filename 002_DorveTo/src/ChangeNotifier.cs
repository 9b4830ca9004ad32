/// <summary>
/// Told that something has changed.
/// </summary>
internal interface ChangeNotifier
{
    void NotifyChanged();
}
