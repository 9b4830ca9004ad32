using System;

/// <summary>
/// Sets a value through its setter for as long as the scope lasts; disposing puts back the value
/// read when the scope began.
/// </summary>
internal sealed class ScopedValue<T> : IDisposable
{
    private readonly Action<T> setter;
    private readonly T previous;

    public ScopedValue(Func<T> getter, Action<T> setter, T value)
    {
        this.setter = setter;
        previous = getter();
        setter(value);
    }

    public void Dispose()
    {
        setter(previous);
    }
}
