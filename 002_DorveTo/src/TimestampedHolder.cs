using System;

/// <summary>
/// One session's settings, the time it was made and whether it has been claimed.
/// </summary>
internal sealed class TimestampedHolder
{
    private readonly IKeyValueStore store;
    private readonly DateTime createdUtc;
    private bool busy;

    public TimestampedHolder(IKeyValueStore store)
    {
        this.store = store;
        createdUtc = DateTime.UtcNow;
    }

    public IKeyValueStore Handle() => store;

    public DateTime CreatedUtc() => createdUtc;

    public bool IsBusy() => busy;

    public void SetBusy(bool value)
    {
        busy = value;
    }
}
