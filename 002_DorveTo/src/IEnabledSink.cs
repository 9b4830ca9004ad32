/// <summary>
/// Receives an enabled or disabled state as a single boolean.
/// </summary>
internal interface IEnabledSink
{
    void SetEnabled(bool enabled);
}
