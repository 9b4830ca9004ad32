/// <summary>
/// Plain pair of flags; Reset currently does nothing.
/// </summary>
public sealed class ToggleState
{
    private bool active;
    private bool dirty;

    public ToggleState()
    {
        Reset();
    }

    internal static ToggleState Create()
    {
        return new ToggleState();
    }

    public bool GetActive()
    {
        return active;
    }

    public void SetActive(bool value)
    {
        active = value;
    }

    public bool GetDirty()
    {
        return dirty;
    }

    public void SetDirty(bool value)
    {
        dirty = value;
    }

    internal static void Reset()
    {
    }
}
