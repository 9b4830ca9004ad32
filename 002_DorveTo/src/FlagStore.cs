/// <summary>
/// Holds one on/off value of a settings or project record.
/// </summary>
internal struct FlagStore
{
    private bool _value;

    public bool IsSet() => _value;

    public void Set(bool value) => _value = value;
}
