/// <summary>
/// One entry of a gamepad mapping: the device control it reads (Source) and the gamepad axis or
/// button it drives (GetTarget).
/// </summary>
internal struct EventEntry
{
    private readonly EventValue target;

    public EventEntry(DisplayTag source, EventValue target)
    {
        Source = source;
        this.target = target;
    }

    public DisplayTag Source { get; }

    public EventValue GetTarget()
    {
        return target;
    }
}
