/// <summary>
/// A usage-event figure of one type, named and set by the code that reports it.
/// </summary>
internal sealed class MetricEntry<T> : IReportEntry
{
    private T value;

    public string Name { get; set; }

    public void SetValue(T newValue)
    {
        value = newValue;
    }
}
