/// <summary>
/// Sends an integer value through a timed service call.
/// </summary>
internal sealed class IntNotifier : TimedServiceCall
{
    public void NotifyValue(int value)
    {
        this.acny<int>(StringResolver.ResolveString(-1973154381), value);
    }
}
